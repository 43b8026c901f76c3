// Stands in for the TextMesh Pro package: the scripts import its namespace and use nothing from it.
namespace TMPro
{
    internal static class TextMeshProNamespace { }
}

// Stands in for the Universal Render Pipeline package (URP): Light2D, which keeps its colour and lights nothing.
namespace UnityEngine.Experimental.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.Rendering
{
    // The scripts import this namespace and use nothing from it.
    internal static class RenderingNamespace { }
}

namespace UnityEngine.Rendering.Universal
{
    // The scripts import this namespace and use nothing from it.
    internal static class UniversalNamespace { }
}

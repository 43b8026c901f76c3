/// <summary>
/// A boss fought alone on the miniboss floor; it uses Boss's behaviour as it is.
/// </summary>
public abstract class Miniboss : Boss
{
}

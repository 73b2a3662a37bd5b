/// <summary>
/// Plant decoration that keeps all default Decoration behavior and adds nothing.
/// </summary>
public class PatchTallPink : Plant
{
    public PatchTallPink()
    {
    }
}

/// <summary>
/// Decoration variant that adds nothing to what Miscelanous and Decoration provide.
/// </summary>
public class Easel : Miscelanous
{
    public Easel()
    {
    }
}

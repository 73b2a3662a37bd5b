/// <summary>
/// Plant that keeps default behavior except that it cannot be rotated.
/// </summary>
public class ConiferMini : Plant
{
    public ConiferMini()
    {
    }

    public override bool CanRotate()
    {
        return false;
    }
}

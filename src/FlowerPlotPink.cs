/// <summary>
/// Plant that keeps default behavior except that it cannot be rotated.
/// </summary>
public class FlowerPlotPink : Plant
{
    public FlowerPlotPink()
    {
    }

    public override bool CanRotate()
    {
        return false;
    }
}

/// <summary>
/// Plant that keeps default behavior except that it cannot be rotated.
/// </summary>
public class FlowerPlotRed : Plant
{
    public FlowerPlotRed()
    {
    }

    public override bool CanRotate()
    {
        return false;
    }
}

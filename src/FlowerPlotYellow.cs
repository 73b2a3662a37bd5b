/// <summary>
/// Plant that keeps default behavior except that it cannot be rotated.
/// </summary>
public class FlowerPlotYellow : Plant
{
    public FlowerPlotYellow()
    {
    }

    public override bool CanRotate()
    {
        return false;
    }
}

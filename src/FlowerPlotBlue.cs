/// <summary>
/// Plant that keeps default behavior except that it cannot be rotated.
/// </summary>
public class FlowerPlotBlue : Plant
{
    public FlowerPlotBlue()
    {
    }

    public override bool CanRotate()
    {
        return false;
    }
}

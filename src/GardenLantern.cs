/// <summary>
/// Decoration that keeps default behavior except that it cannot be rotated.
/// </summary>
public class GardenLantern : Miscelanous
{
    public GardenLantern()
    {
    }

    public override bool CanRotate()
    {
        return false;
    }
}

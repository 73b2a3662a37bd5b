/// <summary>
/// Reports that it attracts birds, so a click makes any child flyer fly off.
/// </summary>
public class BirdFeeder : Miscelanous
{
    public BirdFeeder()
    {
    }

    public override bool AttractsBirds()
    {
        return true;
    }
}

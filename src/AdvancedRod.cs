/// <summary>
/// Fishing-rod tier; its stats come from the "Fish" parameter row named after the class.
/// </summary>
public class AdvancedRod : FishingRod, CollectibleRare
{
    public AdvancedRod() { }
}

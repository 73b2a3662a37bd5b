/// <summary>
/// Unique-tier collectible glasses; love gain reads GADGET_UNIQUE_LOVE.
/// </summary>
public class MustacheGlasses : Glasses, CollectibleUnique, CollectibleItem
{
    public MustacheGlasses() : base() { }
}

/// <summary>
/// Unique-tier collectible glasses; love gain reads GADGET_UNIQUE_LOVE.
/// </summary>
public class SteampunkGoggles : Glasses, CollectibleUnique, CollectibleItem {

    public SteampunkGoggles() : base() { }
}

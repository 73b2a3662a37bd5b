/// <summary>
/// Rare-tier collectible glasses; its love gain reads GADGET_RARE_LOVE.
/// </summary>
public class HipsterGlasses : Glasses, CollectibleRare, CollectibleItem
{
    public HipsterGlasses() : base() { }
}

/// <summary>
/// Rare-tier collectible glasses; its love gain reads GADGET_RARE_LOVE.
/// </summary>
public class DealWithItGlasses : Glasses, CollectibleRare, CollectibleItem {

    public DealWithItGlasses () : base() { }
}

/// <summary>
/// Rare-tier collectible glasses; its love gain reads GADGET_RARE_LOVE.
/// </summary>
public class LennonGlasses : Glasses, CollectibleRare, CollectibleItem
{
	public LennonGlasses() : base() { }
}

/// <summary>
/// Rare-tier collectible glasses; its love gain reads GADGET_RARE_LOVE.
/// </summary>
public class ZorroMask : Glasses, CollectibleRare, CollectibleItem {

	public ZorroMask() : base() { }
}

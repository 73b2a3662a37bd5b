/// <summary>
/// Rare-tier collectible hat; its love gain reads GADGET_RARE_LOVE.
/// </summary>
public class PolishFanHat : Hat, CollectibleRare, CollectibleItem {
	public PolishFanHat() : base() { }
}

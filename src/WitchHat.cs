/// <summary>
/// Rare-tier collectible hat; its love gain reads GADGET_RARE_LOVE.
/// </summary>
public class WitchHat : Hat, CollectibleRare, CollectibleItem {
	public WitchHat() : base() { }
}

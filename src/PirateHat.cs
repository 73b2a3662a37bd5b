/// <summary>
/// Rare-tier collectible hat; its love gain reads GADGET_RARE_LOVE.
/// </summary>
public class PirateHat : Hat, CollectibleRare, CollectibleItem {
	public PirateHat() : base() { }
}

/// <summary>
/// Rare-tier collectible hat; its love gain reads GADGET_RARE_LOVE.
/// </summary>
public class HotDogCap : Hat, CollectibleRare, CollectibleItem {
	public HotDogCap() : base() { }
}

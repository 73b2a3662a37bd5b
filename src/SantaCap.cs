/// <summary>
/// Rare-tier collectible hat; its love gain reads GADGET_RARE_LOVE.
/// </summary>
public class SantaCap : Hat, CollectibleRare, CollectibleItem {

	public SantaCap() : base() { }
}

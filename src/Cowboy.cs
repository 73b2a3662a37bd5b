/// <summary>
/// Rare-tier collectible hat; its love gain reads GADGET_RARE_LOVE.
/// </summary>
public class Cowboy : Hat, CollectibleRare, CollectibleItem {

	public Cowboy() : base() { }
}

/// <summary>
/// Rare-tier collectible hat; its love gain reads GADGET_RARE_LOVE.
/// </summary>
public class LumberjackCap : Hat, CollectibleRare, CollectibleItem {
	public LumberjackCap() : base() { }
}

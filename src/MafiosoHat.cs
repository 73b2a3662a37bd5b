/// <summary>
/// Rare-tier collectible hat; its love gain reads GADGET_RARE_LOVE.
/// </summary>
public class MafiosoHat : Hat, CollectibleRare, CollectibleItem {
	public MafiosoHat() : base() { }
}

/// <summary>
/// Rare-tier collectible hat; its love gain reads GADGET_RARE_LOVE.
/// </summary>
public class PotCap : Hat, CollectibleRare, CollectibleItem
{
	public PotCap() : base() { }
}

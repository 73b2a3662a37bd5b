/// <summary>
/// Rare-tier collectible glasses; its love gain reads GADGET_RARE_LOVE.
/// </summary>
public class PartyGlasses : Glasses, CollectibleRare, CollectibleItem {

	public PartyGlasses() : base() { }
}

/// <summary>
/// Rare-tier collectible glasses; its love gain reads GADGET_RARE_LOVE.
/// </summary>
public class SantaBeard : Glasses, CollectibleRare, CollectibleItem
{

    public SantaBeard() : base() { }
}

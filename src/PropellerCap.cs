/// <summary>
/// Unique-tier collectible hat; its love gain reads GADGET_UNIQUE_LOVE.
/// </summary>
public class PropellerCap : Hat, CollectibleUnique, CollectibleItem
{
    public PropellerCap() : base() { }
}

/// <summary>
/// Rare-tier collectible hat; its love gain reads GADGET_RARE_LOVE.
/// </summary>
public class Fez : Hat, CollectibleRare, CollectibleItem
{
    public Fez() : base() { }
}

/// <summary>
/// Unique-tier collectible glasses; love gain reads GADGET_UNIQUE_LOVE.
/// </summary>
public class SharkMask : Glasses, CollectibleUnique, CollectibleItem
{
    public SharkMask() : base() { }
}

/// <summary>
/// Unique-tier collectible glasses; love gain reads GADGET_UNIQUE_LOVE.
/// </summary>
public class VRGlasses : Glasses, CollectibleUnique, CollectibleItem
{
    public VRGlasses() : base() { }
}

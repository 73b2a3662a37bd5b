/// <summary>
/// Unique-tier collectible glasses; love gain reads GADGET_UNIQUE_LOVE.
/// </summary>
public class EyePatch : Glasses, CollectibleUnique, CollectibleItem {

    public EyePatch () : base() { }
}

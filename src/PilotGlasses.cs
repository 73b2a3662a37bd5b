/// <summary>
/// Common-tier collectible glasses; love gain reads GADGET_COMMON_LOVE.
/// </summary>
public class PilotGlasses : Glasses, CollectibleCommon, CollectibleItem {
    public PilotGlasses() : base() { }
}

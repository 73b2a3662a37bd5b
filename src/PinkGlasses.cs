/// <summary>
/// Common-tier collectible glasses; love gain reads GADGET_COMMON_LOVE.
/// </summary>
public class PinkGlasses : Glasses, CollectibleCommon, CollectibleItem {

	public PinkGlasses() : base() { }
}

/// <summary>
/// Common-tier collectible glasses; love gain reads GADGET_COMMON_LOVE.
/// </summary>
public class BeachGlasses : Glasses, CollectibleCommon, CollectibleItem {
	public BeachGlasses() : base() { }
}

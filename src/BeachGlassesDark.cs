/// <summary>
/// Common-tier collectible glasses; love gain reads GADGET_COMMON_LOVE.
/// </summary>
public class BeachGlassesDark : Glasses, CollectibleCommon, CollectibleItem {
	public BeachGlassesDark() : base() { }
}

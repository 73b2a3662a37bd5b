/// <summary>
/// Common-tier collectible hat; its love gain reads GADGET_COMMON_LOVE.
/// </summary>
public class BuildingHelmet : Hat, CollectibleCommon, CollectibleItem {
	public BuildingHelmet() : base() { }
}

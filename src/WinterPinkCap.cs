/// <summary>
/// Common-tier collectible hat; its love gain reads GADGET_COMMON_LOVE.
/// </summary>
public class WinterPinkCap : Hat, CollectibleCommon, CollectibleItem {

	public WinterPinkCap() : base() { }
}

/// <summary>
/// Common-tier collectible hat; its love gain reads GADGET_COMMON_LOVE.
/// </summary>
public class NYCap : Hat, CollectibleCommon, CollectibleItem {

	public NYCap() : base() { }
}

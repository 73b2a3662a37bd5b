/// <summary>
/// Common-tier collectible hat; its love gain reads GADGET_COMMON_LOVE.
/// </summary>
public class CheckedCap : Hat, CollectibleCommon, CollectibleItem {

	public CheckedCap() : base() { }
}

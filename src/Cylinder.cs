/// <summary>
/// Common-tier collectible hat; its love gain reads GADGET_COMMON_LOVE.
/// </summary>
public class Cylinder : Hat, CollectibleCommon, CollectibleItem {

	public Cylinder() : base() { }
}

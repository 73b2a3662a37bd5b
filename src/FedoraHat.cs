/// <summary>
/// Common-tier collectible hat; its love gain reads GADGET_COMMON_LOVE.
/// </summary>
public class FedoraHat : Hat, CollectibleCommon, CollectibleItem {

	public FedoraHat() : base() { }
}

/// <summary>
/// Unique-tier collectible hat; its love gain reads GADGET_UNIQUE_LOVE.
/// </summary>
public class SombreroHat : Hat, CollectibleUnique, CollectibleItem {

	public SombreroHat() : base() { }
}

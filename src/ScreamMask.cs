/// <summary>
/// Unique-tier collectible glasses; love gain reads GADGET_UNIQUE_LOVE.
/// </summary>
public class ScreamMask : Glasses, CollectibleUnique, CollectibleItem {

	public ScreamMask() : base() { }
}

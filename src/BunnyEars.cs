/// <summary>
/// Unique-tier collectible hat; its love gain reads GADGET_UNIQUE_LOVE.
/// </summary>
public class BunnyEars : Hat, CollectibleUnique, CollectibleItem {
	public BunnyEars() : base() { }
}

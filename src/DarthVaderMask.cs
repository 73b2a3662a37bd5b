/// <summary>
/// Unique-tier collectible hat; its love gain reads GADGET_UNIQUE_LOVE.
/// </summary>
public class DarthVaderMask : Hat, CollectibleUnique, CollectibleItem
{
	public DarthVaderMask() : base() { }
}

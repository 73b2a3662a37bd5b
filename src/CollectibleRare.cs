/// <summary>
/// Collectible rarity tier: rare.
/// </summary>
public interface CollectibleRare
{
}

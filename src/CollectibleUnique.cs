/// <summary>
/// Collectible rarity tier: unique.
/// </summary>
public interface CollectibleUnique
{
}

/// <summary>
/// Collectible rarity tier: common.
/// </summary>
public interface CollectibleCommon
{
}

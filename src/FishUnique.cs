/// <summary>
/// Fish rarity: unique.
/// </summary>
public interface FishUnique
{
}

/// <summary>
/// Fish rarity: rare.
/// </summary>
public interface FishRare
{
}

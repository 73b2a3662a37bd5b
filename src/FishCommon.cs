/// <summary>
/// Fish rarity: common.
/// </summary>
public interface FishCommon
{
}

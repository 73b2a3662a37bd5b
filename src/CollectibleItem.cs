/// <summary>
/// Any collectible card or item.
/// </summary>
public interface CollectibleItem
{
}

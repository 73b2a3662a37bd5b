/// <summary>
/// Collectibles shown at the Home building.
/// </summary>
public interface HomeCollectible
{
}

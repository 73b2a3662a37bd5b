/// <summary>
/// Pet food.
/// </summary>
public interface PetFeed
{
}

/// <summary>
/// Edible product for animals and pets.
/// </summary>
public interface Food
{
    bool IsDrink();
}

/// <summary>
/// Base of the toys a pet fetches or pushes around (balls, shoes, sticks).
/// </summary>
public abstract class DogToy : Toy {
}

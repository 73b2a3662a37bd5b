/// <summary>
/// Base of the toys listed for cats.
/// </summary>
public abstract class CatToy : Toy {
}

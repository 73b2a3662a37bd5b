/// <summary>
/// Fruit trees and bushes.
/// </summary>
public interface FruitSource
{
}

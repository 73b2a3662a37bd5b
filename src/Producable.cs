/// <summary>
/// A product that a building can produce.
/// </summary>
public interface Producable
{
}

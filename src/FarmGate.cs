/// <summary>
/// Farm gate decorations.
/// </summary>
public interface FarmGate
{
}

/// <summary>
/// Currency-like resources.
/// </summary>
public interface ResourceProduct
{
}

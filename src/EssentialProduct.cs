/// <summary>
/// Basic crops that are always offered.
/// </summary>
public interface EssentialProduct
{
}

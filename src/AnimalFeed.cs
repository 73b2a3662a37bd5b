/// <summary>
/// Feed products for the farm animals.
/// </summary>
public interface AnimalFeed
{
}

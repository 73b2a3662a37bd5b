/// <summary>
/// Products that come from animals.
/// </summary>
public interface AnimalProduct
{
}

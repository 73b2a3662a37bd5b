/// <summary>
/// Stone and wood used for building.
/// </summary>
public interface ConstructionResource
{
}

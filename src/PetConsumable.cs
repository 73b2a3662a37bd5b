/// <summary>
/// Products a pet can consume.
/// </summary>
public interface PetConsumable
{
}

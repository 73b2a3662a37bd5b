/// <summary>
/// Animals the dog chases.
/// </summary>
public interface DogEnemy
{
}

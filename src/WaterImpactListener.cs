/// <summary>
/// Objects reacting to splashes in the water.
/// </summary>
public interface WaterImpactListener
{
    void OnImpactSound(Sound<WaterImpactListener> sound);
}

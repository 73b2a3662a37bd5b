/// <summary>
/// Pet energy items.
/// </summary>
public interface Energizer
{
    bool IsUnlocked();
}

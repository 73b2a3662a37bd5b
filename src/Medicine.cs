/// <summary>
/// Pet health items.
/// </summary>
public interface Medicine
{
    bool IsUnlocked();
}

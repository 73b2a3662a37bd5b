/// <summary>
/// Buildings unlocked as features at a farm level.
/// </summary>
public interface UnlockableFeature
{
}

/// <summary>
/// Lures and fishing nets.
/// </summary>
public interface FishingTool
{
}

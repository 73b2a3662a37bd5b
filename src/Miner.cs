/// <summary>
/// Mine tools.
/// </summary>
public interface Miner
{
}

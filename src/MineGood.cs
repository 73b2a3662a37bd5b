/// <summary>
/// Mine output.
/// </summary>
public interface MineGood
{
}

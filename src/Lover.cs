/// <summary>
/// An animal that produces love.
/// </summary>
public interface Lover
{
}

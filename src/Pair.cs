/// <summary>
/// A mutable holder for two values of independent types.
/// </summary>
public class Pair<T1, T2>
{
    public Pair(T1 value1, T2 value2)
    {
        this.value1 = value1;
        this.value2 = value2;
    }

    public T1 value1 { get; set; }
    public T2 value2 { get; set; }
}

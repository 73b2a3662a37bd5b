/// <summary>
/// Generic cloth class.
/// </summary>
public abstract class Cloth : Wearable {
	/// <summary>
	/// Kind key returned by GetKind for every cloth wearable.
	/// </summary>
	public static readonly string KIND = "Cloth";

	protected Cloth() : base() {}

    public override string GetKind() {
        return KIND;
    }
}

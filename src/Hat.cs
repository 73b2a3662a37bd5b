/// <summary>
/// Generic hat class.
/// </summary>
public abstract class Hat : Wearable {
	/// <summary>
	/// Kind string that every hat subclass inherits.
	/// </summary>
	public static readonly string KIND  = "Hat";

	protected Hat() : base() { }

    /// <summary>
    /// Shared localized description and role text; no hat subclass here overrides either one.
    /// </summary>
    public override string GetDescription()
    {
        return "Hat.Description".Localize();
    }

    public override string GetRoleDescription()
    {
        return "UI.UnlocksHat".Localize();
    }

    public override string GetKind() {
        return KIND;
    }
}

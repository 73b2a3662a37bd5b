/// <summary>
/// All Glasses units.
/// </summary>
public abstract class Glasses : Wearable {
	/// <summary>
	/// Kind string that every glasses subclass inherits.
	/// </summary>
	public static readonly string KIND  = "Glasses";

	protected Glasses() : base() { }

    public override string GetKind() {
        return KIND;
    }

    /// <summary>
    /// Shared localized description and role text; no subclass here overrides either one.
    /// </summary>
    public override string GetDescription() {
        return "Glasses.Description".Localize();
    }

    public override string GetRoleDescription() {
        return "UI.UnlocksGlasses".Localize();
    }
}

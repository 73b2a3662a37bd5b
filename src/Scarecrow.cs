/// <summary>
/// Decoration that uses a small rounded shadow instead of the default.
/// </summary>
public class Scarecrow: Miscelanous {

	public Scarecrow() {
	}

	protected override string GetShadowPrefab() {
		return Prefabs.SHADOW_ROUNDED_SMALL;
	}
}

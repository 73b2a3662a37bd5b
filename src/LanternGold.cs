/// <summary>
/// Decoration that keeps default behavior except that it cannot be rotated.
/// </summary>
public class LanternGold : Miscelanous {

	public LanternGold() {
	}

	public override bool CanRotate() {
		return false;
	}
}

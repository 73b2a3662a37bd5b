/// <summary>
/// Decoration that keeps default behavior except that it cannot be rotated.
/// </summary>
public class Lantern: Miscelanous {

	public Lantern() {
	}

	public override bool CanRotate() {
		return false;
	}
}

/// <summary>
/// Decoration that keeps default behavior except that it cannot be rotated.
/// </summary>
public class GardenFurniture : Miscelanous {

	public GardenFurniture() {
	}

	public override bool CanRotate() {
		return false;
	}
}

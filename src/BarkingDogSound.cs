/// <summary>
/// A dog's bark: cats in range run from it.
/// </summary>
public class BarkingDogSound : AnimalAwareSound {
	private const float RANGE = 10f;

	public override float GetRange() {
		return RANGE;
	}
}

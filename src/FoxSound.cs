/// <summary>
/// A fox's cry: farm animals in range panic and cats run from it.
/// </summary>
public class FoxSound : AnimalAwareSound {
	private const float RANGE = 8f;

	public override float GetRange() {
		return RANGE;
	}
}

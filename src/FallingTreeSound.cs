/// <summary>
/// A felled tree hitting the ground: animals in range panic or run away.
/// </summary>
public class FallingTreeSound : AnimalAwareSound {
	private const float RANGE = 15f;

	public override float GetRange() {
		return RANGE;
	}
}

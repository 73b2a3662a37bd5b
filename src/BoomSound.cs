/// <summary>
/// An explosion, such as blasting stones: most animals in range panic or run away.
/// </summary>
public class BoomSound : AnimalAwareSound {
	private const float RANGE = 20f;

	public override float GetRange() {
		return RANGE;
	}
}

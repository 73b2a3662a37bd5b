/// <summary>
/// Collect collectible cards; each collected card counts.
/// </summary>
public class CollectibleCardsDuty : DutyTemplate {
	/// <summary>
	/// Expected pace of one collected card per two hours of play.
	/// </summary>
	private const int SECONDS_PER_CARD = 2 * 3600;

	public CollectibleCardsDuty() : base(GameEvent.Type.PRODUCT_COLLECTED) {
	}

	/// <summary>
	/// Only collection events carrying a collectible product pass, so GetExecutions can read its
	/// count without a null check.
	/// </summary>
	public override bool VerifyEvent(GameEvent e) {
		return base.VerifyEvent(e) && GetCollected<CollectibleProduct>(e) != null;
	}

	public override int GetExecutions(GameEvent e) {
		return GetCollected<CollectibleProduct>(e).count;
	}

	public override int GetPossibleExecutionsInTime(int seconds) {
		return CyclesInTime(seconds, SECONDS_PER_CARD);
	}
}

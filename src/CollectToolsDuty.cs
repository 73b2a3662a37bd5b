/// <summary>
/// Collect farm tools; each collected tool counts.
/// </summary>
public class CollectToolsDuty : DutyTemplate {
	/// <summary>
	/// Expected pace of one collected tool per hour of play time.
	/// </summary>
	private const int SECONDS_PER_TOOL = 3600;

	public CollectToolsDuty() : base(GameEvent.Type.PRODUCT_COLLECTED) {
	}

	/// <summary>
	/// Only collection events carrying a farm tool pass, so GetExecutions can read its count
	/// safely.
	/// </summary>
	public override bool VerifyEvent(GameEvent e) {
		return base.VerifyEvent(e) && GetCollected<FarmTool>(e) != null;
	}

	public override int GetExecutions(GameEvent e) {
		return GetCollected<FarmTool>(e).count;
	}

	public override int GetPossibleExecutionsInTime(int seconds) {
		return CyclesInTime(seconds, SECONDS_PER_TOOL);
	}
}

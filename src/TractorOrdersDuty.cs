/// <summary>
/// Deliver tractor orders; each completed order counts.
/// </summary>
public class TractorOrdersDuty : DutyTemplate {
	private const int SECONDS_PER_ORDER = 20 * 60;

	public TractorOrdersDuty() : base(GameEvent.Type.TRACTOR_ORDER_COMPLETED) {
	}

	/// <summary>
	/// Only possible once the tractor's building is repaired.
	/// </summary>
	public override int GetPossibleExecutionsInTime(int seconds) {
		TractorController tractor = GameController.tractor;
		return tractor != null && tractor.building.IsRepaired() ? CyclesInTime(seconds, SECONDS_PER_ORDER) : 0;
	}
}

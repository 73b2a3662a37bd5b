/// <summary>
/// Deliver truck orders; each completed order counts.
/// </summary>
public class TruckOrdersDuty : DutyTemplate {
	/// <summary>
	/// A delivery trip there and back, with the goods at hand.
	/// </summary>
	private const int SECONDS_PER_ORDER = 15 * 60;

	public TruckOrdersDuty() : base(GameEvent.Type.TRUCK_ORDER_COMPLETED) {
	}

	public override int GetPossibleExecutionsInTime(int seconds) {
		OrdersBoard board = GameController.ordersBoard;
		return board != null && board.IsUnlocked() ? CyclesInTime(seconds, SECONDS_PER_ORDER) : 0;
	}
}

/// <summary>
/// Fill train wagons; each completed wagon order counts.
/// </summary>
public class TrainOrdersDuty : DutyTemplate {
	private const int SECONDS_PER_WAGON = 30 * 60;

	public TrainOrdersDuty() : base(GameEvent.Type.TRAIN_WAGON_COMPLETED) {
	}

	/// <summary>
	/// Only possible once the train station is repaired.
	/// </summary>
	public override int GetPossibleExecutionsInTime(int seconds) {
		TrainStation station = GameController.trainStation;
		return station != null && station.IsRepaired() ? CyclesInTime(seconds, SECONDS_PER_WAGON) : 0;
	}
}

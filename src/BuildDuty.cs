/// <summary>
/// Finish buildings; each building made ready for use counts.
/// </summary>
public class BuildDuty : DutyTemplate {
	private const int SECONDS_PER_BUILDING = 2 * 3600;
	private const int MAX_BUILDINGS = 3;

	public BuildDuty() : base(GameEvent.Type.BUILDING_FINISHED) {
	}

	/// <summary>
	/// At least one building, and one more for every two hours.
	/// </summary>
	public override int GetPossibleExecutionsInTime(int seconds) {
		return System.Math.Max(1, CyclesInTime(seconds, SECONDS_PER_BUILDING));
	}

	public override int GetMaxPossibleExecutions() {
		return MAX_BUILDINGS;
	}
}

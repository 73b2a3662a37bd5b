/// <summary>
/// Open treasure chests; each collected chest counts.
/// </summary>
public class TreasureChestDuty : DutyTemplate {
	private const int SECONDS_PER_CHEST = 2 * 3600;

	public TreasureChestDuty() : base(GameEvent.Type.TREASURE_CHEST_COLLECTED) {
	}

	public override int GetPossibleExecutionsInTime(int seconds) {
		return CyclesInTime(seconds, SECONDS_PER_CHEST);
	}
}

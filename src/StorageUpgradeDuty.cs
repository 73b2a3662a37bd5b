/// <summary>
/// Upgrade a storage building once.
/// </summary>
public class StorageUpgradeDuty : DutyTemplate {
	/// <summary>
	/// Time to gather the construction resources of an upgrade.
	/// </summary>
	private const int SECONDS_PER_UPGRADE = 4 * 3600;

	public StorageUpgradeDuty() : base(GameEvent.Type.STORAGE_CAPACITY_INCREASED) {
	}

	public override int GetPossibleExecutionsInTime(int seconds) {
		return CyclesInTime(seconds, SECONDS_PER_UPGRADE);
	}

	public override int GetMaxPossibleExecutions() {
		return 1;
	}
}

/// <summary>
/// Reach the next farm level.
/// </summary>
public class ReachLevelDuty : DutyTemplate {
	public ReachLevelDuty() : base(GameEvent.Type.FARM_LEVEL) {
	}

	/// <summary>
	/// Possible once when the experience still missing can be earned in the time.
	/// </summary>
	public override int GetPossibleExecutionsInTime(int seconds) {
		FarmLevelController level = GameController.farmLevelController;
		int missing = level.experienceForNextLevel - level.experience;
		return missing <= ExperienceDuty.GetExperienceInTime(seconds) ? 1 : 0;
	}

	public override int GetMaxPossibleExecutions() {
		return 1;
	}
}

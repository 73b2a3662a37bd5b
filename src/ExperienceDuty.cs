/// <summary>
/// Earn experience; every collected point counts.
/// </summary>
public class ExperienceDuty : DutyTemplate {
	/// <summary>
	/// Rough experience rate of an active player.
	/// </summary>
	private const int EXPERIENCE_PER_HOUR = 250;

	public ExperienceDuty() : base(GameEvent.Type.EXP_COLLECTED) {
	}

	public override int GetExecutions(GameEvent e) {
		return e.GetObject<int>();
	}

	public override int GetPossibleExecutionsInTime(int seconds) {
		return Utils.RoundOff(GetExperienceInTime(seconds), 10);
	}

	public static int GetExperienceInTime(int seconds) {
		return seconds * EXPERIENCE_PER_HOUR / 3600;
	}
}

/// <summary>
/// Earn coins; every collected coin counts.
/// </summary>
public class CoinsDuty : DutyTemplate {
	/// <summary>
	/// Rough earning rate of an active player.
	/// </summary>
	private const int COINS_PER_HOUR = 500;

	public CoinsDuty() : base(GameEvent.Type.COINS_COLLECTED) {
	}

	public override int GetExecutions(GameEvent e) {
		return e.GetObject<int>();
	}

	public override int GetPossibleExecutionsInTime(int seconds) {
		return Utils.RoundOff(seconds * COINS_PER_HOUR / 3600, 10);
	}
}

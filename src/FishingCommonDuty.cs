/// <summary>
/// Catch common fish; each caught common fish counts.
/// </summary>
public class FishingCommonDuty : DutyTemplate {
	public FishingCommonDuty() : base(GameEvent.Type.FISH_CAUGHT) {
	}

	public override bool VerifyEvent(GameEvent e) {
		return base.VerifyEvent(e) && e.GetObject() is FishCommon;
	}

	public override int GetPossibleExecutionsInTime(int seconds) {
		return FishCatchesInTime(seconds, typeof(FishCommon));
	}
}

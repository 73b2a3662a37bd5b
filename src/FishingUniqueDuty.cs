/// <summary>
/// Catch unique fish; each caught unique fish counts.
/// </summary>
public class FishingUniqueDuty : DutyTemplate {
	public FishingUniqueDuty() : base(GameEvent.Type.FISH_CAUGHT) {
	}

	public override bool VerifyEvent(GameEvent e) {
		return base.VerifyEvent(e) && e.GetObject() is FishUnique;
	}

	public override int GetPossibleExecutionsInTime(int seconds) {
		return FishCatchesInTime(seconds, typeof(FishUnique));
	}
}

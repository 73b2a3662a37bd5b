/// <summary>
/// Catch rare fish; each caught rare fish counts.
/// </summary>
public class FishingRareDuty : DutyTemplate {
	public FishingRareDuty() : base(GameEvent.Type.FISH_CAUGHT) {
	}

	public override bool VerifyEvent(GameEvent e) {
		return base.VerifyEvent(e) && e.GetObject() is FishRare;
	}

	public override int GetPossibleExecutionsInTime(int seconds) {
		return FishCatchesInTime(seconds, typeof(FishRare));
	}
}

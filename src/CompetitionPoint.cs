/*
 * Competition points change no stored count: Spend and Collect just succeed, and collection
 * animates one sprite to the competition indicator.
 */
using SmartLocalization;

public class CompetitionPoint : SpecialProduct {
	public override bool Spend(int amount) {
		return true;
	}

	public override bool Collect(int amount) {
		return true;
	}

	public override UnityEngine.Transform GetAnimationTarget() {
		return UIController.hud.competitionIndicator.collectPoint;
	}

	public override int GetNumberOfSprites(int amount) {
		return 1;
	}

}

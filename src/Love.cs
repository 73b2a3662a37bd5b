/*
 * Love product: spending succeeds without any change, and collecting forwards the amount to the
 * farm love controller, animating one sprite to its indicator.
 */
using SmartLocalization;

public class Love : SpecialProduct {

	public override bool Spend(int amount) {
		return true;
	}

	public override bool Collect(int amount) {
		GameController.farmLoveController.OnLove(amount);
		return true;
	}

	public override UnityEngine.Transform GetAnimationTarget() {
		return UIController.hud.farmLoveIndicator.collectPoint;
	}

	public override int GetNumberOfSprites(int amount) {
		return 1;
	}

}

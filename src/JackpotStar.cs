/*
 * A Coins variant with zero random quantity, no spending and no animation target.
 */
using SmartLocalization;

public class JackpotStar : Coins {
	
	public override int GetRandomQuantity() {
		return 0;
	}
	
	public override bool Spend(int amount) {
		return false;
	}

	public override UnityEngine.Transform GetAnimationTarget() {
		return null;
	}
}

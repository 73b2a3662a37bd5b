/*
 * Experience as a product: collecting passes the amount to the farm level controller and fires an
 * experience event. Its stored count is that controller's experience, and spending always fails.
 */
using System;
using SmartLocalization;

public class Experience : SpecialProduct {
	public override int GetRandomQuantity() {
		var level = GameController.farmLevel;
		var levelBonus = level * Params.GetGeneralGameParam<int>("BONUS_EXPERIENCE_QUANTITY_PER_LEVEL");
		// Yields from half the level bonus up to one less than the bonus.
		return UnityEngine.Random.Range(levelBonus / 2, levelBonus);
	}
	
	public override bool Spend(int amount) {
		return false;
	}

	public override bool Collect(int amount) {
		GameController.farmLevelController.GainExperience(amount);
		Events.Trigger(GameEvent.Type.EXP_COLLECTED, amount);
		return true;
	}

	public override int GetStorageCount() {
		return GameController.farmLevelController.experience;
	}

	public override UnityEngine.Transform GetAnimationTarget() {
		return GameController.farmLevelController.collectPoint;
	}

	public override int GetNumberOfSprites(int amount) {
		return 1;
	}
}

using System;

/// <summary>
/// Adds a share of bonusType (e.g. experience) to the reward of a production recipe.
/// </summary>
public class RecipeBonus : Bonus {
	public RecipeBonus(Type bonusType, float value) : base(bonusType, value) {
	}

	protected override Reward GetReward(object target) {
		Recipe recipe = target as Recipe;
		return recipe != null ? recipe.reward : null;
	}
}

using System;

/// <summary>
/// Takes a share off the production time of the recipes of one building type; its kind is Time,
/// counted in seconds.
/// </summary>
public class RecipeTimeBonus : Bonus {
	private Type _buildingType;

	public RecipeTimeBonus(float value, Type buildingType) : base(typeof(UnityEngine.Time), value) {
		_buildingType = buildingType;
	}

	protected override Reward GetReward(object target) {
		return null;
	}

	/// <summary>
	/// Seconds taken off the recipe's production time.
	/// </summary>
	public override int GetCount(object target) {
		Recipe recipe = target as Recipe;
		return recipe != null ? GetAddOn(recipe.productionTime) : 0;
	}

	public override void Apply(object target) {
		Recipe recipe = target as Recipe;
		if (recipe != null) {
			recipe.SetProductionTime(Math.Max(0, recipe.productionTime - GetCount(recipe)));
		}
	}

	public override bool Equals(object obj) {
		return base.Equals(obj) && (obj as RecipeTimeBonus)._buildingType == _buildingType;
	}

	public override int GetHashCode() {
		return base.GetHashCode() ^ (_buildingType != null ? _buildingType.GetHashCode() : 0);
	}
}

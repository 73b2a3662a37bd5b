using System.Linq;

/// <summary>
/// Collect fruit from the trees; each collected fruit counts.
/// </summary>
public class CollectFruitDuty : DutyTemplate {
	public CollectFruitDuty() : base(GameEvent.Type.PRODUCT_COLLECTED) {
	}

	public override bool VerifyEvent(GameEvent e) {
		return base.VerifyEvent(e) && GetCollected<Fruit>(e) != null;
	}

	public override int GetExecutions(GameEvent e) {
		return GetCollected<Fruit>(e).count;
	}

	/// <summary>
	/// Every fruit tree ripens its recipe's quantity once per production time.
	/// </summary>
	public override int GetPossibleExecutionsInTime(int seconds) {
		return GameController.buildings.OfType<FruitTree>().Sum(t => {
			Recipe recipe = RecipesManager.GetRecipe(t.GetProductType());
			return CyclesInTime(seconds, recipe.productionTime, recipe.quantity);
		});
	}
}

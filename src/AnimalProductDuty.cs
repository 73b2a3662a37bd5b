using System.Linq;

/// <summary>
/// Collect animal products (eggs, milk, wool...); each collected unit counts.
/// </summary>
public class AnimalProductDuty : DutyTemplate {
	public AnimalProductDuty() : base(GameEvent.Type.PRODUCT_COLLECTED) {
	}

	public override bool VerifyEvent(GameEvent e) {
		return base.VerifyEvent(e) && GetCollected<AnimalProduct>(e) != null;
	}

	public override int GetExecutions(GameEvent e) {
		return GetCollected<AnimalProduct>(e).count;
	}

	/// <summary>
	/// Every producing animal makes its recipe's quantity once per production time.
	/// </summary>
	public override int GetPossibleExecutionsInTime(int seconds) {
		return GameController.animals.OfType<ProducingAnimal>().Sum(a => {
			Recipe recipe = RecipesManager.GetRecipe(a.GetProductType());
			return CyclesInTime(seconds, recipe.productionTime, recipe.quantity);
		});
	}
}

using System.Linq;

/// <summary>
/// Make goods in production buildings; each good put in a production queue counts.
/// </summary>
public class ProductionDuty : DutyTemplate {
	public ProductionDuty() : base(GameEvent.Type.PRODUCTION_ENQUEUED) {
	}

	/// <summary>
	/// Every repaired production building makes one good per average time of its recipes
	/// unlocked now.
	/// </summary>
	public override int GetPossibleExecutionsInTime(int seconds) {
		int farmLevel = GameController.farmLevel;
		return GameController.buildings.OfType<QueuedProductionBuilding>().Where(b => b.IsRepaired()).Sum(b => {
			var recipes = b.GetRecipes().Where(r => r.minFarmLevel <= farmLevel).ToList();
			return recipes.Count == 0 ? 0 : CyclesInTime(seconds, (int) recipes.Average(r => r.productionTime));
		});
	}
}

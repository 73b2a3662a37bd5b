using System.Linq;

/// <summary>
/// Harvest fields; each harvested field counts.
/// </summary>
public class HarvestCropDuty : DutyTemplate {
	public HarvestCropDuty() : base(GameEvent.Type.FIELD_HARVESTED) {
	}

	/// <summary>
	/// Every field gives one harvest per average growing time of the crops unlocked now.
	/// </summary>
	public override int GetPossibleExecutionsInTime(int seconds) {
		int farmLevel = GameController.farmLevel;
		return GameController.buildings.OfType<Field>().Sum(f => {
			var recipes = f.GetRecipes().Where(r => r.minFarmLevel <= farmLevel).ToList();
			return recipes.Count == 0 ? 0 : CyclesInTime(seconds, (int) recipes.Average(r => r.productionTime));
		});
	}
}

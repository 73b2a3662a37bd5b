/*
 * Duty template counting ANIMAL_FEED events; its estimate divides the given seconds by the average
 * recipe time of the feeds in storage, and it asks for at least ten executions.
 */
using System.Collections.Generic;
using System.Linq;

public class AnimalFeedDuty : DutyTemplate
{
	public AnimalFeedDuty() : base(GameEvent.Type.ANIMAL_FEED) {

	}

	public override int GetPossibleExecutionsInTime(int seconds) {
        int	level = GameController.farmLevel;
		List<AnimalFeed> animalFeeds = Storage.GetProducts<AnimalFeed>();
        int avgProdTime = 0;
		if (animalFeeds.Count > 0) {
			avgProdTime = animalFeeds.Sum(p => RecipesManager.GetRecipe(p.GetType()).singleProductionTime) / animalFeeds.Count;
        } else {
            return 0;
        }
		// E.g. 3600 seconds over a 600-second average gives 6; an empty storage gives 0.
		return seconds / avgProdTime;
	}

    public override int GetMinPossibleExecutions() {
        return 10;
    }
}

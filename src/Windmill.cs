/*
 * Queued production building that makes animal feed. After load it waits for the intro to finish
 * and then rebuilds itself as freshly constructed. It grants construction experience only above
 * farm level 1 and uses a construction time of 10 at exactly its minimum farm level.
 */
using System.Collections.Generic;

public class Windmill : QueuedProductionBuilding {
    protected override void OnGameLoaded() {
        base.OnGameLoaded();
        // OnIntroFinished calls OnResetState first, which unregisters this handler, so the handler
        // fires at most once per registration.
        Events.Register(OnIntroFinished, GameEvent.Type.INTRO_FINISHED);
    }

    private void OnIntroFinished(GameEvent ev) {
        if (gameObject.activeSelf) {
            OnResetState();
            StartConstruction(true);
            // Construction is started and then completed immediately, so the windmill skips the
            // building phase.
            ResetToFinishedConstruction();
        }
    }

    private void ResetToFinishedConstruction() {
        _state = State.BUILDING;
        OnConstructionFinished();
    }

    protected override void OnResetState() {
        base.OnResetState();
        Events.Unregister(OnIntroFinished, GameEvent.Type.INTRO_FINISHED);
    }

    public override void ClaimExpForConstruction() {
        if (GameController.farmLevel > 1) {
            base.ClaimExpForConstruction();
        }
    }

    protected override string GetPavingPrefab()
    {
        return "Prefabs/Buildings/WindmillPaving";
    }

    public override IEnumerable<Recipe> GetRecipes()
    {
        List<Recipe> recipes = new List<Recipe>();
        recipes.Add(RecipesManager.GetRecipe(typeof(ChickenFeed)));
        recipes.Add(RecipesManager.GetRecipe(typeof(CowFeed)));
        recipes.Add(RecipesManager.GetRecipe(typeof(PigFeed)));
        recipes.Add(RecipesManager.GetRecipe(typeof(SheepFeed)));
        recipes.Add(RecipesManager.GetRecipe(typeof(GoatFeed)));
        return recipes;
    }


	public override List<BuildingCollectible> GetCollectibleCards()
	{
        List<BuildingCollectible> cards = new List<BuildingCollectible>();
		cards.Add(new WindmillLevel1Card());
		cards.Add(new WindmillLevel2Card());
		cards.Add(new WindmillLevel3Card());
		return cards;
	}

    public override int GetConstructionTime() {
        // The fixed time of 10 applies only at exactly the minimum farm level; every other level
        // uses the base time.
        return GameController.farmLevel == GetFarmMinLevel() ? 10 : base.GetConstructionTime();
    }

    protected override void OnClickWhenLocked() {
        ShowDefaultUnlockMessage();
    }
}

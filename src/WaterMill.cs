/*
 * Production building that makes the five animal feed recipes, with visuals and sound that depend
 * on its level. After load it starts a looping waterfall sound. Starting and stopping production
 * toggle the waterfall object above level 0 and start or stop the looping mill sound after one
 * second. It cannot be moved, reports its model's position as its world position, and lists three
 * collectible level cards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class WaterMill : QueuedProductionBuilding, UnlockableFeature
{
    private GameObject _waterfall;

	protected override void OnGamePostLoad()
	{
		base.OnGamePostLoad();
		SoundManager.instance.Play("waterfallMill", gameObject, true);
	}

    protected override void OnModelChanged(GameObject model)
    {
        // At level 0 the lookups are skipped, so the production handlers check _waterfall for
        // null.
        if (currentLevel > 0)
        {
            _waterfall = model.transform.Find("Model/Waterfall").gameObject;
            Transform wings = model.transform.Find("Model/Wings").GetChild(0);
            Vector3 localPosition = wings.localPosition;
            // Sets the wings' local x to zero while keeping y and z, centering them horizontally
            // on their parent.
            wings.localPosition = new Vector3(0, localPosition.y, localPosition.z);
        }
        base.OnModelChanged(model);
    }

    protected override void OnSpawnPointCreated(Transform spawnPoint)
    {
        base.OnSpawnPointCreated(spawnPoint);
        // Fixed offset of the spawn point within the building.
        spawnPoint.localPosition = new Vector3(-0.35f, -0.28f, 1.1f);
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

    public override void StartProductionAnimations()
    {
        base.StartProductionAnimations();
        if (currentLevel > 0 && _waterfall != null)
        {
            _waterfall.SetActive(true);
        }
        // Start and stop both wait one second, so their relative order holds when production
        // toggles quickly.
        Invoke(StartProductionSoundWithDelay, 1f);
    }

	private void StartProductionSoundWithDelay()
	{
        SoundManager.instance.Play("waterMill", gameObject, true);
	}

    public override void StopProductionAnimations()
    {
        base.StopProductionAnimations();
        if (currentLevel > 0 && _waterfall != null)
        {
            _waterfall.SetActive(false);
        }

        Invoke(StopProductionSoundWithDelay, 1f);
	}

	private void StopProductionSoundWithDelay()
	{
		SoundManager.instance.Stop(gameObject);
	}

    protected override void OnRepairFinished()
    {
        // The repair event fires only when there is no player manager or IsCurrentPlayerMe returns
        // true.
        if (GameController.playerManager == null || GameController.playerManager.IsCurrentPlayerMe())
        {
            Events.Trigger(GameEvent.Type.REPAIR_BUILDING, this);
        }
    }

    public override Vector3 GetWorldPosition()
    {
        // Uses the model's transform rather than this object's.
        return _model.transform.position;
    }

    public override bool IsMovable()
    {
        return false;
    }

    public override List<BuildingCollectible> GetCollectibleCards()
    {
        List<BuildingCollectible> levels = new List<BuildingCollectible>();
        levels.Add(new WaterMillLevel1Card());
        levels.Add(new WaterMillLevel2Card());
        levels.Add(new WaterMillLevel3Card());
        return levels;
    }
}

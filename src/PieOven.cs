/*
 * A pie-making queued production building. When its model loads, it moves the roller's first child
 * to local x zero and caches the cake object. Starting production shows the cake and stopping
 * production hides it. The building offers five pie recipes and three level cards.
 */
using System.Collections.Generic;
using UnityEngine;

public class PieOven : QueuedProductionBuilding
{
    private Transform _cake;

    protected override void OnModelChanged(GameObject model)
    {
        // The roller's first child is moved to local x 0 and keeps its y and z. A model without
        // this path is left unchanged.
        var ovenDoor = model.transform.Find("Model/cakeovenRollerWrapper/cakeovenRoller");
        if (ovenDoor != null)
        {
            ovenDoor = ovenDoor.GetChild(0);
            var origin = ovenDoor.localPosition;
            ovenDoor.localPosition = new Vector3(0, origin.y, origin.z);
        }

        // Cached for the two animation overrides below. It is null when the model has no such
        // child, and both overrides check for that.
        _cake = model.transform.Find("Model/cakeovenCake");

        base.OnModelChanged(model);
    }

    public override void StartProductionAnimations()
    {
        base.StartProductionAnimations();

        // Runs after the base animations start, so the cake is shown on top of whatever the base
        // turns on.
        if (_cake != null)
        {
            _cake.gameObject.SetActive(true);
        }
    }

    public override void StopProductionAnimations()
    {
        base.StopProductionAnimations();

        if (_cake != null)
        {
            _cake.gameObject.SetActive(false);
        }
    }

    public override IEnumerable<Recipe> GetRecipes()
    {
        var recipes = new List<Recipe>();
        recipes.Add(RecipesManager.GetRecipe(typeof(CarrotPie)));
        recipes.Add(RecipesManager.GetRecipe(typeof(PumpkinPie)));
        recipes.Add(RecipesManager.GetRecipe(typeof(ApplePie)));
        recipes.Add(RecipesManager.GetRecipe(typeof(BaconPie)));
        recipes.Add(RecipesManager.GetRecipe(typeof(FishPie)));
        return recipes;
    }

    public override List<BuildingCollectible> GetCollectibleCards()
    {
        List<BuildingCollectible> list = new List<BuildingCollectible>();
        list.Add(new PieOvenLevel1Card());
        list.Add(new PieOvenLevel2Card());
        list.Add(new PieOvenLevel3Card());
        return list;
    }
}

/*
 * Grill production building: six recipes, three level cards, and a model fix-up that centers the
 * lid's pan on every model change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Grill : QueuedProductionBuilding
{
    protected override void OnModelChanged(GameObject model)
    {
        base.OnModelChanged(model);

        // Runs after the base handler on each new model: the first child of Model/Lid gets local x
        // set to 0 while y and z are kept, e.g. (0.3, 1, 2) becomes (0, 1, 2).
        Transform pan = model.transform.Find("Model/Lid").GetChild(0);
        var localPos = pan.localPosition;
        pan.localPosition = new Vector3(0.0f, localPos.y, localPos.z);
    }
    
    public override IEnumerable<Recipe> GetRecipes () {
        var list = new List<Recipe> ();
        list.Add (RecipesManager.GetRecipe (typeof (BaconEgg)));
        list.Add (RecipesManager.GetRecipe (typeof (Hamburger)));
        list.Add (RecipesManager.GetRecipe (typeof (Pancakes)));
        list.Add (RecipesManager.GetRecipe (typeof (GrilledFish)));
        list.Add (RecipesManager.GetRecipe (typeof (GrilledPotato)));
        list.Add (RecipesManager.GetRecipe (typeof (FishAndChips)));
        return list;
	}

    public override List<BuildingCollectible> GetCollectibleCards()
    {
        var result = new List<BuildingCollectible>();
        result.Add(new GrillLevel1Card());
        result.Add(new GrillLevel2Card());
        result.Add(new GrillLevel3Card());
        return result;
    }
}

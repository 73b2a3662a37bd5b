/*
 * Bakery production building: lists five recipes fetched from RecipesManager and its three level
 * cards, and shortens construction when the farm is at the building's minimum level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bakery : QueuedProductionBuilding
{
    public override IEnumerable<Recipe> GetRecipes () {
		var list = new List<Recipe> ();
		list.Add (RecipesManager.GetRecipe (typeof (Bread)));
		list.Add (RecipesManager.GetRecipe (typeof (CornFlakes)));
		list.Add (RecipesManager.GetRecipe (typeof (Cookie)));
        list.Add (RecipesManager.GetRecipe (typeof (CherryMuffin)));
        list.Add (RecipesManager.GetRecipe (typeof (Musli)));
		return list;
	}

    public override List<BuildingCollectible> GetCollectibleCards()
    {
        var result = new List<BuildingCollectible>();
        result.Add(new BakeryLevel1Card());
        result.Add(new BakeryLevel2Card());
        result.Add(new BakeryLevel3Card());
        return result;
    }

    public override int GetConstructionTime()
    {
        // At exactly the minimum farm level construction takes a fixed 10; at any higher or lower
        // farm level the base class time is used.
        if (GameController.farmLevel == GetFarmMinLevel())
        {
            return 10;
        }

        return base.GetConstructionTime();
    }
}

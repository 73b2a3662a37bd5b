/*
 * Dairy production building: gives its own paving prefab path, four recipes from RecipesManager
 * and three level cards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Dairy : QueuedProductionBuilding
{
    /// <summary>
    /// Returns the dairy-specific paving prefab path in place of the base class value.
    /// </summary>
    protected override string GetPavingPrefab()
    {
        return "Prefabs/Buildings/DairyPaving";
    }
    
    public override IEnumerable<Recipe> GetRecipes () {
		// Recipes are looked up by type on each call and collected into a new list.
		var list = new List<Recipe> ();
		list.Add (RecipesManager.GetRecipe (typeof (Cream)));
		list.Add (RecipesManager.GetRecipe (typeof (Butter)));
		list.Add (RecipesManager.GetRecipe (typeof (Cheese)));
        list.Add (RecipesManager.GetRecipe (typeof (GoatCheese)));
		return list;
	}

    public override List<BuildingCollectible> GetCollectibleCards()
    {
        var result = new List<BuildingCollectible>();
        result.Add(new DairyLevel1Card());
        result.Add(new DairyLevel2Card());
        result.Add(new DairyLevel3Card());
        return result;
    }
}

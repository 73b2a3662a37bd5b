/*
 * Cake oven production building: supplies six recipes looked up by type in RecipesManager and its
 * three level cards, with everything else inherited from QueuedProductionBuilding.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CakeOven : QueuedProductionBuilding
{
    public override IEnumerable<Recipe> GetRecipes() {
		var list = new List<Recipe> ();
		list.Add (RecipesManager.GetRecipe (typeof (CheeseCake)));
        list.Add (RecipesManager.GetRecipe (typeof (CreamCake)));
        list.Add (RecipesManager.GetRecipe (typeof (BirthdayCake)));
        list.Add (RecipesManager.GetRecipe (typeof (BerryCake)));
        list.Add (RecipesManager.GetRecipe (typeof (ChocolateCake)));
        list.Add (RecipesManager.GetRecipe (typeof (PotatoCasserole)));
		return list;
	}

    public override List<BuildingCollectible> GetCollectibleCards()
    {
        // A new list with fresh card instances is built on each call, ordered from level 1 to
        // level 3.
        var result = new List<BuildingCollectible>();
        result.Add(new CakeOvenLevel1Card());
        result.Add(new CakeOvenLevel2Card());
        result.Add(new CakeOvenLevel3Card());
        return result;
    }
}

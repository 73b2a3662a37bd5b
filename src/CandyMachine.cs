/*
 * Candy machine production building: returns its five recipes through the generic RecipesManager
 * lookup and its three level cards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CandyMachine : QueuedProductionBuilding
{
	public override IEnumerable<Recipe> GetRecipes () {
        // A fixed array is returned; ProductionBuilding.GetUsableRecipes sorts its own copy, so
        // the order written here does not decide the order of usable recipes.
        return new Recipe[] {
            RecipesManager.GetRecipe<Toffee>(),
            RecipesManager.GetRecipe<CaramelApple>(),
            RecipesManager.GetRecipe<Chocolate> (),
            RecipesManager.GetRecipe<Lollipop>(),
            RecipesManager.GetRecipe<JellyBeans>()
            };
	}

    public override List<BuildingCollectible> GetCollectibleCards()
    {
        var result = new List<BuildingCollectible>();
        result.Add(new CandyMachineLevel1Card());
        result.Add(new CandyMachineLevel2Card());
        result.Add(new CandyMachineLevel3Card());
        return result;
    }
}

/*
 * Ice cream maker production building: four ice cream recipes via the generic RecipesManager
 * lookup and three level cards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IceCreamMaker : QueuedProductionBuilding
{
	public override IEnumerable<Recipe> GetRecipes () {
        // A fresh array is built on each call; the base usable-recipe logic sorts its own copy.
        return new Recipe[] {
            RecipesManager.GetRecipe<VanillaIceCream>(),
            RecipesManager.GetRecipe<CherryIceCream>(),
            RecipesManager.GetRecipe<BerryIceCream>(),
            RecipesManager.GetRecipe<ChocolateIceCream>() };
	}

    public override List<BuildingCollectible> GetCollectibleCards()
    {
        var result = new List<BuildingCollectible>();
        result.Add(new IceCreamMakerLevel1Card());
        result.Add(new IceCreamMakerLevel2Card());
        result.Add(new IceCreamMakerLevel3Card());
        return result;
    }
}

/*
 * Coffee stand production building: offers five coffee and chocolate recipes from RecipesManager
 * and three level cards, inheriting the queued production behavior.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoffeeStand : QueuedProductionBuilding
{
    public override IEnumerable<Recipe> GetRecipes () {
        return new Recipe[] {
            RecipesManager.GetRecipe<Espresso>(),
            RecipesManager.GetRecipe<CaffeLatte>(),
            RecipesManager.GetRecipe<CaffeMocha>(),
            RecipesManager.GetRecipe<HotChocolate>(),
            RecipesManager.GetRecipe<CaffeDessert>()};
	}

    public override List<BuildingCollectible> GetCollectibleCards()
    {
        // Cards are created anew on every call and listed from level 1 to level 3.
        var result = new List<BuildingCollectible>();
        result.Add(new CoffeeStandLevel1Card());
        result.Add(new CoffeeStandLevel2Card());
        result.Add(new CoffeeStandLevel3Card());
        return result;
    }
}

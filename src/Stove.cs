/*
 * Queued production building offering five cooking recipes, popcorn and soups, and three level
 * cards. It adds no model or animation behaviour beyond QueuedProductionBuilding.
 */
using System.Collections.Generic;

public class Stove : QueuedProductionBuilding
{
  public override IEnumerable<Recipe> GetRecipes()
  {
    var recipes = new List<Recipe>();
    recipes.Add(RecipesManager.GetRecipe(typeof(Popcorn)));
    recipes.Add(RecipesManager.GetRecipe(typeof(ButterPopcorn)));
    recipes.Add(RecipesManager.GetRecipe(typeof(TomatoSoup)));
    recipes.Add(RecipesManager.GetRecipe(typeof(ChocolatePopcorn)));
    recipes.Add(RecipesManager.GetRecipe(typeof(FishSoup)));
    return recipes;
  }

  public override List<BuildingCollectible> GetCollectibleCards()
  {
    List<BuildingCollectible> list = new List<BuildingCollectible>();
    list.Add(new StoveLevel1Card());
    list.Add(new StoveLevel2Card());
    list.Add(new StoveLevel3Card());
    return list;
  }
}

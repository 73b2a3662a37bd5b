/*
 * Queued production building offering three sugar recipes and three level cards. It adds no model
 * or animation changes beyond QueuedProductionBuilding.
 */
using System.Collections.Generic;

public class SugarMill : QueuedProductionBuilding
{
  public override IEnumerable<Recipe> GetRecipes()
  {
    var recipes = new List<Recipe>();
    recipes.Add(RecipesManager.GetRecipe(typeof(WhiteSugar)));
    recipes.Add(RecipesManager.GetRecipe(typeof(BrownSugar)));
    recipes.Add(RecipesManager.GetRecipe(typeof(Sirup)));
    return recipes;
  }

  public override List<BuildingCollectible> GetCollectibleCards()
  {
    List<BuildingCollectible> list = new List<BuildingCollectible>();
    list.Add(new SugarMillLevel1Card());
    list.Add(new SugarMillLevel2Card());
    list.Add(new SugarMillLevel3Card());
    return list;
  }
}

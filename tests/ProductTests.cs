using Xunit;

/// <summary>
/// Products read their prices and production times from the shipped Params data.
/// </summary>
public class ProductTests : GameWorld
{
    [Fact]
    public void MilkPriceAndProductionTimesComeFromTheShippedSheets()
    {
        GameControllerObject();
        Product milk = new Milk();

        // Products sheet: Milk sells for 18. Recipes sheet: 3600 s from one CowFeed, which
        // makes 3 in 600 s.
        Assert.Equal(18, milk.GetSellPrice());
        Recipe recipe = RecipesManager.GetRecipe(typeof(Milk));
        Assert.Equal(3600, recipe.productionTime);
        Assert.Equal(typeof(CowFeed), recipe.ingredients[0].type);
        Assert.Equal(3600 + 600 / 3, recipe.GetTotalProductionTime());
    }

    [Fact]
    public void OrderLimitWithoutASheetValueIsDerivedFromProductionTimeAndClamped()
    {
        GameControllerObject();
        // Egg: 1200 s, ORDER_CARGO_WAIT_TIME_MAX 14400: round(14400 * 0.42 / 1200) + 1 = 6,
        // inside the product range 2..12.
        Assert.Equal(6, new Egg().GetMaxProductCountPerOrder());
        // Wheat is a seed: round(14400 * 0.42 / 120) + 1 = 51, clamped to the seed maximum 30.
        Assert.Equal(30, new Wheat().GetMaxProductCountPerOrder());
    }
}

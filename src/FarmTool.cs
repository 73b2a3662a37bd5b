/*
 * Base class for tools, with a weighted random draw. GetRandom collects every tool available at
 * the given farm level and picks one type by its draw chance. GetRandomProduct turns the picked
 * type into a product instance.
 */
using System;
using System.Linq;

public class FarmTool : BarnProduct, ResourceProduct
{

    public FarmTool() { }

    public static Type GetRandom(int farmLevel)
    {
        var FarmToolsList = Product.GetProductsForLevel<FarmTool>(farmLevel).ToList();

        // The total of all draw chances goes to Utils.RandomWithWeight together with the same
        // per-tool weight function.
        float sum = FarmToolsList.Sum((p) => p.GetDrawChance());
        return Utils.RandomWithWeight(FarmToolsList, sum, (p) => p.GetDrawChance()).GetType();
    }

    public static Product GetRandomProduct(int farmLevel)
    {
        return Product.FromType<Product>(GetRandom(farmLevel));
    }

}

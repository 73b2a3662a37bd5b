/*
 * Builds truck, tractor and train orders together with their coin and experience rewards. Truck
 * orders come from fixed lists up to level 7 and from random product picks above it. They are
 * regenerated with a falling maximum level while their coins exceed the configured cap. Tractor
 * and train orders each hold one product in a large count. Train orders come in identical pairs
 * across three level tiers, and each tier avoids products that share ingredients with earlier
 * tiers. GenerateOrderReward turns the products into coins and experience using sell price and
 * experience points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class OrdersGenerator
{
    public static readonly int TRUCK_ORDER_ITEMS_MAX = 6;
    public static readonly int TRUCK_ORDER_QUANTITY_MAX = 8;
    public static readonly int TRACTOR_ORDER_ITEMS_MAX = 1;
    public static readonly int TRAIN_ORDER_PRODUCTS = 3;
    public static readonly int TRAIN_ORDER_COUNT = TRAIN_ORDER_PRODUCTS * 2;

    public static Order GenerateTruckOrder(int minLevel, int maxLevel)
    {
        Order order = GenerateTruckOrderSafely(minLevel, maxLevel);
        int coinsMax = Params.GetGeneralGameParam<int>("ORDER_TRUCK_MAX_COINS");
        // maxLevel-- passes the current value and then decrements it, so the first retry uses the
        // same level. Later retries narrow the pool to products with lower minimum levels until
        // the coins fit under the cap.
        while (order.reward.Count<Coins>() > coinsMax)
        {
            order = GenerateTruckOrderSafely(minLevel, maxLevel--);
        }
        return order;
    }

	public static List<Product> GetTruckOrderProducts(int minLevel, int maxLevel)
    {
        // Keeps Producable products whose minimum level lies in the inclusive range from minLevel
        // to maxLevel, leaving out animal feed.
        return Product.GetProducts<Producable>(p => p.GetMinLevel() >= minLevel && p.GetMinLevel() <= maxLevel && !(p is AnimalFeed));
    }

    private static Order GenerateTruckOrderSafely(int minLevel, int maxLevel)
    {
        // Up to level 3 the order is always two eggs for 25 coins and 12 experience.
        if (maxLevel <= 3)
        {
			return new Order(new List<ProductCount> {
                new ProductCount(typeof(Egg), 2)
            }, Reward.CoinsAndExp(25, 12));
		}
		else if (maxLevel <= 7)
        {
            var mo = new List<Order>
            {
                new Order(new List<ProductCount> {
                    new ProductCount(typeof(Wheat), 3)
                }, Reward.CoinsAndExp(14, 10)),
                new Order(new List<ProductCount> {
                    new ProductCount(typeof(Corn), 2)
                }, Reward.CoinsAndExp(16, 12)),
                new Order(new List<ProductCount> {
                    new ProductCount(typeof(Bread), 1)
                }, Reward.CoinsAndExp(15, 10)),
                new Order(new List<ProductCount> {
                    new ProductCount(typeof(Wheat), 2),
                    new ProductCount(typeof(Corn), 1),
                }, Reward.CoinsAndExp(25, 15)),
                new Order(new List<ProductCount> {
                    new ProductCount(typeof(Wheat), 2),
                    new ProductCount(typeof(Corn), 2)
                }, Reward.CoinsAndExp(30, 20)),
                new Order(new List<ProductCount> {
                    new ProductCount(typeof(Bread), 1),
                    new ProductCount(typeof(Egg), 1)
                }, Reward.CoinsAndExp(50, 25)),
                new Order(new List<ProductCount> {
                    new ProductCount(typeof(Bread), 1),
                    new ProductCount(typeof(Egg), 1),
                    new ProductCount(typeof(Corn), 4)
                }, Reward.CoinsAndExp(70, 34))
            };
			// While no board order starts with wheat, corn or bread, the matching single-product
			// order is returned, checked in that priority.
			if(!HasOrderWith(typeof(Wheat))) return mo[0];
			if(!HasOrderWith(typeof(Corn))) return mo[1];
			if(!HasOrderWith(typeof(Bread)))return mo[2];
			
			
            Order order = Utils.Random(mo);
            // A random pick is redrawn while an equal order already sits on a board slot, with
            // Contains using Order's equality.
            while(mo.Count > 0 && GameController.ordersBoard.GetOrderSlots().Select(o => o.order).Contains(order)){
                mo.Remove(order);
                order = Utils.Random(mo);
            }
			return order;
        }
        else
        {
            var productPool = GetTruckOrderProducts(minLevel, maxLevel);
            // Caps the item count. For example, level 8 gives min(6, 3) = 3, clamped between 1 and
            // the pool size. The int Range excludes its upper bound, so productsCount then falls
            // between 1 and 3.
            int productsMax = Mathf.Clamp(Mathf.Min(TRUCK_ORDER_ITEMS_MAX, maxLevel - 5), 1, productPool.Count);
            int productsCount = UnityEngine.Random.Range(0, productsMax) + 1;
            // Fewer products allow larger quantities. With 2 products quantityMax is 4, cut to 3
            // below level 9 and kept at 4 below level 10.
            int quantityMax = Mathf.Max(1, TRUCK_ORDER_ITEMS_MAX - productsCount);

            if (maxLevel < 9)
            {
                quantityMax = Mathf.Min(3, quantityMax);
            }
            else if (maxLevel < 10)
            {
                quantityMax = Mathf.Min(4, quantityMax);
            }

            // A single-product order asks for at least 2. The +1 makes quantityMax reachable
            // because Range excludes its upper bound.
            int quantityMin = productsCount == 1 ? 2 : 1;
            int quantity = UnityEngine.Random.Range(quantityMin, quantityMax + 1);

            var products = new List<ProductCount>(productsCount);
            for (int i = 0; i < productsCount; i++)
            {
                int index = UnityEngine.Random.Range(0, productPool.Count);
                // From level 9, one essential product alone triples the quantity.
                if (maxLevel >= 9 && productsCount == 1 && typeof(EssentialProduct).IsAssignableFrom(productPool[index].GetType()))
                {
                    quantity *= 3;
                }
                products.Add(new ProductCount(productPool[index], quantity));
                // The picked product is removed so that one order never lists the same product
                // twice.
                productPool.RemoveAt(index);
            }

            Reward value = GenerateOrderReward(products, Params.GetGeneralGameParam<float>("ORDER_TRUCK_VALUE_MODIFIER"), false);

            // Increase value of order depending on the number of products in the order, to compensate ingredients
            float productsValueModifier = (products.Count - 1) * 0.1f;
            value *= 1 + productsValueModifier;

            // Increase value of order depending on the number of items in the order
            float itemQuantityValueModifier = quantity * 0.01f;
            value *= 1 + itemQuantityValueModifier;

            float randomModifier = Params.GetGeneralGameParam<float>("ORDER_TRUCK_RANDOM_BONUS");
            Reward bonus;
            // An even chance of bonus coins, or of bonus experience at twice the configured rate,
            // both rounded down.
            if (UnityEngine.Random.value < 0.5f)
            {
                bonus = new Reward(new[] { new ProductCount(typeof(Coins), Mathf.FloorToInt(value.Count(typeof(Coins)) * randomModifier)) });
            }
            else
            {
                bonus = new Reward(new[] { new ProductCount(typeof(Experience), Mathf.FloorToInt(value.Count(typeof(Experience)) * randomModifier * 2)) });
            }
            value += bonus;

            return new Order(products, value);
        }
    }

	static bool HasOrderWith(Type type){
		// Looks only at the first product of each filled slot, and IsAssignableFrom also matches
		// subclasses.
		return GameController.ordersBoard.GetOrderSlots().Where(os=> os.order != null).Any(os => type.IsAssignableFrom(os.order.products[0].product.GetType()));
	}

    public static Order GenerateTractorOrder(int farmLevel)
    {
        var productTypes = Product.RandomizeProduct(1, farmLevel, typeof(Producable), "Products", t => !typeof(AnimalFeed).IsAssignableFrom(t));
        var product = Product.FromType<Product>(productTypes);

        float valueModifier = Params.GetGeneralGameParam<float>("ORDER_TRACTOR_VALUE_MODIFIER");
        return CreateBigCountOrder(product, valueModifier, true);
    }

    public static List<Order> GenerateTrainOrders()
    {
        var mainOrders = new List<Order>();

        int tiersCount = TRAIN_ORDER_COUNT / TRAIN_ORDER_PRODUCTS;
        var excludedProducts = new List<Product>();

        float valueModifier = Params.GetGeneralGameParam<float>("ORDER_TRAIN_VALUE_MODIFIER");

        // Tiers run from highest to lowest, so higher-level products are picked first and kept out
        // of the lower tiers. Each order is added twice.
        for (int i = TRAIN_ORDER_PRODUCTS - 1; i >= 0; i--)
        {
            Order order = GenerateTrainOrder(i, valueModifier, excludedProducts);
            excludedProducts.Add(order.products[0].product);

            mainOrders.Add(order);
            mainOrders.Add(order.Copy());

            if (Utils.DEBUG_MODE)
            {
                Debug.Log(order);
            }
        }

        return mainOrders;
    }

    public static Reward GetMainTrainReward(List<Order> _orders)
    {
        int coins = 0;
        int exp = 0;

        // Only the first order of each pair is summed and doubled, which relies on orders coming
        // in equal pairs as built by GenerateTrainOrders.
        for (int i = 0; i < _orders.Count; i += 2)
        {
            coins += _orders[i].reward.Count<Coins>() * 2;
            exp += _orders[i].reward.Count<Experience>() * 2;
        }

        return Reward.CoinsAndExp(
            Mathf.RoundToInt(coins * Params.GetGeneralGameParam<float>("ORDER_TRAIN_COINS_MODIFIER")),
            Mathf.RoundToInt(exp * Params.GetGeneralGameParam<float>("ORDER_TRAIN_EXP_MODIFIER")));
    }

    static Order GenerateTrainOrder(int tier, float valueModifier, List<Product> excludedProducts)
    {
        var product = GetProductForTierExcludingProducts(tier, excludedProducts);
        Order order = CreateBigCountOrder(product, valueModifier, false);
        return order;
    }

    private static Order CreateBigCountOrder(Product product, float valueModifier, bool tractorOrder)
    {
        int count = product.GetMaxProductCountPerOrder();
        // Picks a random count from 60% of the maximum up to just under the maximum, because the
        // int Range excludes its upper bound.
        count = UnityEngine.Random.Range(Mathf.RoundToInt(count*0.6f), count);

        if (tractorOrder)
        {
            // Integer division makes c 0 below farm level 200, so tractor counts become 105% of
            // the maximum, capped at 100, replacing the random count.
            float c = GameController.farmLevel / 200;
            count = Mathf.Min(100, Mathf.RoundToInt(product.GetMaxProductCountPerOrder() * (1.05f + c)));
        }

        var productCount = new ProductCount(product.GetType(), count);
        var products = new List<ProductCount> { productCount };

        Reward value = GenerateOrderReward(products, valueModifier, tractorOrder);
        return new Order(products, value);
    }

    private static Product GetProductForTierExcludingProducts(int tierNumber, List<Product> excludedProducts)
    {
        // For example, at farm level 12 tierMaxLevel is 4. Tier 2 spans levels 8 to 12, because
        // the upper bound is min(15, 12), and tier 0 spans levels 1 to 7.
        int tierMaxLevel = GameController.farmLevel / TRAIN_ORDER_PRODUCTS;
        int min = Mathf.Max(1, tierMaxLevel * tierNumber);
        int max = Mathf.Min(tierMaxLevel * (tierNumber + 1) + 3, GameController.farmLevel);

        var excludedIngredients = new List<Ingredient>();
        // Each earlier product and its recipe ingredients are excluded, so later tiers skip
        // products that match them or are built from them.
        foreach (Product excludedProduct in excludedProducts)
        {
            excludedIngredients.Add(new Ingredient(excludedProduct, 1));
            var ingredients = RecipesManager.GetRecipe(excludedProduct.GetType()).ingredients;
            if(ingredients != null) {
                excludedIngredients.AddRange(ingredients);
            }
        }

        var productType = Product.RandomizeProduct(min, max, typeof(Producable), "Products",
            t => !HasIngredients(t, excludedIngredients) && !typeof(AnimalFeed).IsAssignableFrom(t));
        return Product.FromType<StorageProduct>(productType);
    }

    /// <summary>
    /// True when the type itself or any of its direct recipe ingredients matches an excluded
    /// ingredient type.
    /// </summary>
    static bool HasIngredients(Type type, List<Ingredient> excludedIngredients)
    {
        var list = new List<Ingredient> { new Ingredient(type, 1) };
        var ingredients = RecipesManager.GetRecipe(type).ingredients;
        if(ingredients != null) {
            list.AddRange(ingredients);
        }

        foreach (Ingredient ingredient in list)
        {
            foreach(Ingredient excludedIngredient in excludedIngredients)
            {
                if(ingredient.type.Equals(excludedIngredient.type))
                {
                    return true;
                }
            }
        }
        return false;
    }

    private static Reward GenerateOrderReward(List<ProductCount> products, float valueModifier, bool tractorOrder)
    {
        // Calculate schematical order value
        int coinsReward = 0;
        int expReward = 0;
        foreach (ProductCount productCount in products)
        {
            // Coins scale the sell price by the order modifier. Experience uses 1.4 times the
            // product's points, or 2.1 for tractor orders.
            coinsReward += Mathf.RoundToInt(productCount.product.GetSellPrice() * productCount.count * valueModifier);
            expReward += Mathf.RoundToInt(productCount.product.GetExpPoints() * productCount.count * (!tractorOrder ? 1.4f : 2.1f));
        }

        // Rewards never go below 12 coins and 8 experience.
        var value = Reward.CoinsAndExp(Mathf.Max(12, coinsReward), Mathf.Max(8, expReward));
        return value;
    }
}

/*
 * Base reward generator for chests: it picks one category at random and turns it into a single
 * item whose count falls in the min/max range. Coins are scaled with the farm level, farm tools
 * are chosen by level and flagged for a special animation, and other categories go through product
 * randomization, falling back to the Producable category when that yields nothing.
 */
using System;
using UnityEngine;

public class ChestRewardGenerator
{
    protected int _min;
    protected int _max;
    protected Type[] _categories;
    /// <summary>
    /// Static and shared by all generators; every constructor reloads it from the game params.
    /// </summary>
    private static float _chestCoinsScalePerLevel;

    public int min => _min;
    public int max => _max;
    public Type[] categories => _categories;

    public ChestRewardGenerator(Type[] categories, int min, int max)
    {
        _categories = categories;
        _min = min;
        _max = max;
        _chestCoinsScalePerLevel = Params.GetGeneralGameParam<float>("TREASURE_CHEST_COINS_SCALE_PER_LEVEL");
    }

    public virtual Reward Generate(Predicate<Type> filter)
    {
        Type type = Utils.Random(_categories);
        int level = GameController.farmLevel;
        Type final;
        int min = _min, max = _max;
        if (typeof(SpecialProduct).IsAssignableFrom(type))
        {
            final = type;
            if (typeof(Coins).IsAssignableFrom(type))
            {
                // Scaled for this reward only; the fields keep the chest's unscaled range.
                min = GetCoinsValueForLevel(_min);
                max = GetCoinsValueForLevel(_max);
            }
        }
        else if (typeof(FarmTool).IsAssignableFrom(type))
        {
            final = FarmTool.GetRandom(level);
        }
        else
        {
            // Integer division: level 7 passes 2.
            final = Product.RandomizeProduct(level / 3, level, type, filter);
        }

        if (final == null)
        {
            type = typeof(Producable);
            final = Product.RandomizeProduct(level / 3, level, type, filter);
        }

        ProductCount productCount = new ProductCount(final, UnityEngine.Random.Range(min, max));
        if (typeof(FarmTool).IsAssignableFrom(final))
        {
            productCount.WithSpecialAnimation();
        }

        return new Reward(new ProductCount[] { productCount });
    }

    public static int GetCoinsValueForLevel(int value)
    {
        // Linear growth per level: value 100, scale 0.1 and level 5 give 100 + 100 * 0.1 * 5 =
        // 150.
        return Mathf.RoundToInt(value + (value * _chestCoinsScalePerLevel * GameController.farmLevel));
    }
}

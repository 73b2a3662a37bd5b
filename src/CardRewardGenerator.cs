/*
 * Picks a single card or product reward from a weighted list of reward types, as one item whose
 * count comes from the min/max range. Generate first drops collectible categories with nothing
 * left to unlock at the current farm level and filter. It then hands out any of three starter
 * cards not yet revealed, and only otherwise draws a type by weight and resolves it to a concrete
 * product. Pruning edits the constructor's list in place, so removed categories stay gone for
 * later calls.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CardRewardGenerator : ChestRewardGenerator
{
    private List<Pair<Type, float>> _possibleRewards;

    private Type _preferredCollectibleType;

    public List<Pair<Type, float>> possibleRewards => _possibleRewards;

    /// <summary>
    /// The base gets no categories; they are rebuilt here from the reward types so the categories
    /// property still lists them.
    /// </summary>
    public CardRewardGenerator(List<Pair<Type, float>> possibleRewards, int min, int max, Type preferredType = null) : base(null, min, max)
    {
        _categories = possibleRewards.Select(pair => pair.value1).ToArray();
        _possibleRewards = possibleRewards;
        _preferredCollectibleType = preferredType;
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries not yet visited; non-collectible types
    /// are always kept.
    /// </summary>
    private void Evaluate(Predicate<Type> filter)
    {
        Pair<Type, float> reward;
        for (int i = _possibleRewards.Count - 1; i >= 0; i--)
        {
            reward = _possibleRewards[i];
            if (typeof(CollectibleItem).IsAssignableFrom(reward.value1))
            {
                int count = Storage.GetProducts<CollectibleProduct>(reward.value1).Where(w => !w.IsUnlocked() && w.GetMinLevel() <= GameController.farmLevel && filter(w.GetType())).ToList().Count;
                if (count == 0)
                {
                    _possibleRewards.RemoveAt(i);
                }
            }
        }
    }

    public override Reward Generate(Predicate<Type> filter)
    {
        Evaluate(filter);
        if (_possibleRewards.Count > 0)
        {
            // A starter card bypasses both the weighted draw and the filter.
            Type type = GetUnrevealedStarterCard();
            if (type == null)
            {
                float sum = _possibleRewards.Sum(t => t.value2);
                type = Utils.RandomWithWeight(_possibleRewards, sum, p => p.value2).value1;
                int currentLevel = GameController.farmLevel;
                if (typeof(CollectibleItem).IsAssignableFrom(type))
                {
                    // Same criteria as Evaluate, which already dropped any collectible type with
                    // no match, so this list has at least one entry.
                    List<CollectibleProduct> productsWithSortedEvolutions = Storage.GetProducts<CollectibleProduct>(type).Where(w => !w.IsUnlocked() && w.GetMinLevel() <= currentLevel && filter(w.GetType())).ToList();
                    CollectibleProduct productToReward = null;

                    if (_preferredCollectibleType != null)
                    {
                        productToReward = Utils.Random(productsWithSortedEvolutions.Where(cp => _preferredCollectibleType.IsAssignableFrom(cp.GetType())).ToList());
                    }

                    // Falls back to the whole candidate list when the preferred draw gave nothing.
                    if (productToReward == null)
                    {
                        productToReward = Utils.Random(productsWithSortedEvolutions);
                    }
                    type = productToReward.GetType();
                }
                else
                {
                    type = Product.RandomizeProduct(GameController.farmLevel, type, filter);
                }
            }
            // Unity's integer Random.Range excludes the upper bound, so min 1 and max 4 give a
            // count of 1, 2 or 3.
            return new Reward(new ProductCount[] { new ProductCount(type, UnityEngine.Random.Range(_min, _max)) });
        }
        return null;
    }

    private Type GetUnrevealedStarterCard()
    {
        CollectibleProduct[] products = new CollectibleProduct[] { new FootBall(), new HenhouseLevel2Card(), new WindmillLevel2Card() };
        foreach (var product in products)
        {
            if (!product.IsRevealed()) return product.GetType();
        }
        return null;
    }
}

/*
 * Chest whose steps are fixed rewards from PredefinedRewardGenerator entries. On opening it drops
 * generators that can no longer produce, and when a step still yields nothing it moves on to later
 * steps. Static helpers check and top up the pet accessories: beach glasses, checked cap and a
 * stick or mouse toy matching the first pet.
 */
using System;
using System.Collections.Generic;

public class PetPatronChest : TreasureChest
{
    protected override List<ChestRewardGenerator> CreateRewardGenerators()
    {
        return TreasureChestsManager.GetRewardsForChest(GetType());
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        for (int i = _rewardGenerators.Count - 1; i >= 0; i--)
        {
            PredefinedRewardGenerator generator = _rewardGenerators[i] as PredefinedRewardGenerator;
            // On the first open _stepCounter is still -1, so every exhausted generator goes; on a
            // reload only the current and later steps are pruned.
            if (!generator.CanGenerate() && i >= _stepCounter)
            {
                _rewardGenerators.RemoveAt(i);
            }
        }
    }

    protected override Reward Generate(int step, Predicate<Type> filter)
    {
        Reward reward = base.Generate(step, filter);
        // Only the local step advances; the base click still moves _stepCounter by one.
        while (reward == null && (step = step + 1) < stepCount)
        {
            reward = base.Generate(step, filter);
        }
        return reward;
    }

    protected override string GetSpawnSoundKey()
    {
        return "chestSpawnBronze";
    }

    public static bool IsCollected()
    {
        return Storage.GetCount(typeof(BeachGlasses)) > 0 && Storage.GetCount(typeof(CheckedCap)) > 0 && ((GameController.pets[0] is Dog && Storage.GetCount(typeof(Stick)) > 0) || GameController.pets[0] is Cat && Storage.GetCount(typeof(MouseToy)) > 0);
    }

    public static void CollectIfMissing()
    {
        if (Storage.GetCount(typeof(BeachGlasses)) == 0)
        {
            Storage.Add(typeof(BeachGlasses), 1);
        }
        if (Storage.GetCount(typeof(CheckedCap)) == 0)
        {
            Storage.Add(typeof(CheckedCap), 1);
        }
        if (GameController.pets[0] is Dog && Storage.GetCount(typeof(Stick)) == 0)
        {
            Storage.Add(typeof(Stick), 1);
        }
        if (GameController.pets[0] is Cat && Storage.GetCount(typeof(MouseToy)) == 0)
        {
            Storage.Add(typeof(MouseToy), 1);
        }
    }
}

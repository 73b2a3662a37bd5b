/*
 * Purple chest built from TreasureChestsManager rewards for this type, reusing the gold spawn
 * sound.
 */
using System.Collections.Generic;

public class TreasureChestPurple : TreasureChest
{
    protected override List<ChestRewardGenerator> CreateRewardGenerators()
    {
        return TreasureChestsManager.GetRewardsForChest(GetType());
    }

    protected override string GetSpawnSoundKey()
    {
        return "chestSpawnGold";
    }
}

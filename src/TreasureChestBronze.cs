/*
 * Bronze chest: generators come from TreasureChestsManager for this type, with the bronze spawn
 * sound.
 */
using System.Collections.Generic;

public class TreasureChestBronze : TreasureChest
{
    protected override List<ChestRewardGenerator> CreateRewardGenerators()
    {
        return TreasureChestsManager.GetRewardsForChest(GetType());
    }

    protected override string GetSpawnSoundKey()
    {
        return "chestSpawnBronze";
    }
}

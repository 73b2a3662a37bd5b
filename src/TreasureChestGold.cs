/*
 * Gold chest with a glow burst on opening.
 */
using System.Collections.Generic;

public class TreasureChestGold : TreasureChest
{
    protected override void OnOpen()
    {
        base.OnOpen();
        // The cast binds before the multiply: a rate of 4.5 gives 4 * 3 = 12 particles.
        _glowParticles.Emit((int)_glowParticles.emission.rate.constantMax * 3);
    }

    protected override List<ChestRewardGenerator> CreateRewardGenerators()
    {
        return TreasureChestsManager.GetRewardsForChest(GetType());
    }

    protected override string GetSpawnSoundKey()
    {
        return "chestSpawnGold";
    }
}

/*
 * Silver chest with a larger glow burst on opening.
 */
using System.Collections.Generic;

public class TreasureChestSilver : TreasureChest
{
    protected override void OnOpen()
    {
        base.OnOpen();
        // Multiplied before the cast: a rate of 4.5 gives 45 particles.
        _glowParticles.Emit((int)(_glowParticles.emission.rate.constantMax * 10));
    }

    protected override List<ChestRewardGenerator> CreateRewardGenerators()
    {
        return TreasureChestsManager.GetRewardsForChest(GetType());
    }

    protected override string GetSpawnSoundKey()
    {
        return "chestSpawnSilver";
    }
}

/*
 * Models a rod collectible whose stats, price and minimum farm level are read from the "Fish"
 * parameter table, keyed by the concrete class name and scaled by a level kept in FishingRegistry.
 * Collected pieces pile up in storage, and the level thresholds form a triangular series, so
 * reaching level n takes n*(n+1)/2 pieces in total. The UI sees only the pieces past the current
 * threshold, measured against a target of level+1. Upgrade asks the registry to raise the level
 * and raises ROD_UPGRADED. Rods compare by quality points, then by catchability.
 */
using System;
using UnityEngine;

public abstract class FishingRod : CollectibleProduct, IComparable
{
    public const int MAX_LEVEL = 10;

    protected FishingRod() { }

    public float GetCatchability()
    {
        return WithBonus(GameController.parameters.GetParam<float>("Fish", GetType().Name, Params.CATCHABILITY),
            GetCatchabilityBonus());
    }

    public float GetCatchabilitySpeed()
    {
        // The speed bonus is subtracted, so higher levels lower this value: a base of 10 with a
        // bonus of 0.2 gives 10 + 10 * -0.2 = 8.
        return WithBonus(GameController.parameters.GetParam<float>("Fish", GetType().Name, Params.CATCHABILITY_SPEED),
            -GetSpeedBonus());
    }

    private float WithBonus(float value, float bonus)
    {
        return value + value * bonus;
    }

    private float GetQualityPoints()
    {
        return GameController.parameters.GetParam<float>("Fish", GetType().Name, Params.QUALITY);
    }

    public ProductCount GetUpgradePrice()
    {
        // The price grows with the level being reached: a base of 50 at level 2 costs 50 * 3 = 150
        // coins.
        return new ProductCount(new Coins(), GameController.parameters.GetParam<int>("Fish", GetType().Name, Params.PRICE) * (level + 1));
    }

    public override int GetMinLevel()
	{
		return GameController.parameters.GetParam<int>("Fish", GetType().Name, Params.MIN_FARM_LEVEL);
	}

	public float GetMassBonus(int level = 0)
    {
        return GetBonus(GetMaxMassBonus, level);
    }

    public float GetCatchabilityBonus(int level = 0)
    {
        return GetBonus(GetMaxCatchabilityBonus, level);
    }

    public float GetSpeedBonus(int level = 0)
    {
        return GetBonus(GetMaxSpeedBonus, level);
    }

    private float GetBonus(Func<float> max, int forLevel = 0)
    {
        // A level of 0 means the current level, so the bonus for level 0 cannot be requested
        // explicitly.
        if (forLevel == 0)
        {
            forLevel = level;
        }
        // The maximum is reached at MAX_LEVEL in equal steps: a max of 0.5 gives 0.05 per level
        // and 0.25 at level 5.
        float bonusPerLevel = max() / MAX_LEVEL;

        return bonusPerLevel * forLevel;
    }

    public float GetMaxMassBonus()
    {
        return GameController.parameters.GetParam<float>("Fish", GetType().Name, Params.MAX_MASS_BONUS);
    }
    
    private float GetMaxCatchabilityBonus()
    {
        return GameController.parameters.GetParam<float>("Fish", GetType().Name, Params.MAX_CATCHABILITY_BONUS);
    }
    
    private float GetMaxSpeedBonus()
    {
        return GameController.parameters.GetParam<float>("Fish", GetType().Name, Params.MAX_SPEED_BONUS);
    }

    public override string GetName()
    {
        return Utils.GetLocalized("Rod." + GetType().Name);
    }

    public override string GetDescription()
    {
        return Utils.GetLocalized("Rod.Description", GetQualityPoints() * 100);
    }
    
    public override string GetRoleDescription()
    {
        return GetDescription();
    }

    public int level
    {
        get { return FishingRegistry.instance.GetFishingRodLevel(GetType()); }
    }

    public bool isMaxLevel
    {
        get { return level == MAX_LEVEL; }
    }

    public bool CanUpgrade()
    {
        // Enough pieces must sit past the current threshold: at level 3 (threshold 6), an upgrade
        // needs 4 more, i.e. 10 stored.
        return level < MAX_LEVEL && GetRelativeCountInCurrentLevel() >= level + 1;
    }

    public void Upgrade()
    {
        FishingRegistry.instance.UpgradeFishingRod(GetType());
        Events.Trigger(GameEvent.Type.ROD_UPGRADED, this);
    }

    public override bool CanCollect(int amount)
    {
        // base.GetStorageCount is the raw total, and it is capped at 55, the total for MAX_LEVEL.
        return base.GetStorageCount() + amount <= GetTotalCountInLevel(MAX_LEVEL);
    }

    public override int GetStorageCount()
    {
        return GetRelativeCountInCurrentLevel();
    }

    public override int GetTarget()
    {
        return GetRelativeCountForNextLevel();
    }

    public override bool IsRevealed()
    {
        return base.GetStorageCount() > 0;
    }

    public int GetRelativeCountInCurrentLevel()
    {
        int count = base.GetStorageCount();
        int levelCount = GetTotalCountInLevel(level);
        // Example: 8 stored at level 3 gives 8 - 6 = 2 toward the next level.
        return count - levelCount;
    }

    public int GetTotalCountInLevel(int level)
    {
        return level * (level + 1) / 2;
    }
    
    public int GetRelativeCountForNextLevel()
    {
        return Mathf.Min(level + 1, MAX_LEVEL);
    }

    public override bool IsUnlocked()
    {
        // Unlocked only once all 55 pieces are held.
        return base.GetStorageCount() >= GetTotalCountInLevel(MAX_LEVEL);
    }

    public int CompareTo(object obj)
    {
        FishingRod rod = (FishingRod)obj;
        if (GetQualityPoints() > rod.GetQualityPoints())
        {
            return 1;
        }
        if (GetQualityPoints() < rod.GetQualityPoints())
        {
            return -1;
        }
        return GetCatchability().CompareTo(rod.GetCatchability());
    }
}

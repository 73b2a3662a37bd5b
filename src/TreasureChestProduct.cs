/*
 * A reward product that spawns treasure chests on the home farm. Each subclass names its chest
 * type. FromChestType maps the purple, gold, silver and bronze chest types to their products and
 * returns null for any other type.
 */
using System;
using UnityEngine;

public abstract class TreasureChestProduct : Product
{
    public abstract Type GetChestType();

    protected TreasureChestProduct() : base()
    {

    }

    public static TreasureChestProduct FromChestType(Type chestType)
    {
        if (chestType == typeof(TreasureChestPurple))
        {
            return new PurpleChestProduct();
        }
        else if (chestType == typeof(TreasureChestGold))
        {
            return new GoldChestProduct();
        }
        else if (chestType == typeof(TreasureChestSilver))
        {
            return new SilverChestProduct();
        }
        else if (chestType == typeof(TreasureChestBronze))
        {
            return new BronzeChestProduct();
        }
        return null;
    }

    public override bool CanCollect(int amount)
    {
        return true;
    }

    public override bool Collect(int amount)
    {
        // One chest is spawned per unit, so an amount of 0 spawns nothing but still returns true.
        for (int i = 0; i < amount; i++)
        {
            GameController.home.SpawnTreasureChest(GetChestType());
        }
        return true;
    }

    public override int GetMinLevel()
    {
        // No integer level can be above this minimum.
        return int.MaxValue;
    }

    public override Transform GetAnimationTarget()
    {
        return null;
    }
}

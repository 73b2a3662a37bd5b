/*
 * A treasure chest product that spawns the silver chest type when collected.
 */
using System;
using UnityEngine;

public class SilverChestProduct : TreasureChestProduct
{

    public SilverChestProduct() { }

    public override Type GetChestType()
    {
        return typeof(TreasureChestSilver);
    }
}

/*
 * A treasure chest product that spawns the purple chest type when collected.
 */
using System;
using UnityEngine;

public class PurpleChestProduct : TreasureChestProduct
{

    public PurpleChestProduct() { }

    public override Type GetChestType()
    {
        return typeof(TreasureChestPurple);
    }
}

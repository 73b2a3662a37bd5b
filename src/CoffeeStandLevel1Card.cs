/*
 * Common-quality card whose building type is CoffeeStand, giving upgrade level 1.
 */
using System;

public class CoffeeStandLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(CoffeeStand);
    }
}

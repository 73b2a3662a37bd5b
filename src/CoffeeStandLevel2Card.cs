/*
 * Rare-quality card whose building type is CoffeeStand, giving upgrade level 2.
 */
using System;

public class CoffeeStandLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(CoffeeStand);
    }
}

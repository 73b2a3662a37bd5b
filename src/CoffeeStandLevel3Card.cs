/*
 * Unique-quality card whose building type is CoffeeStand, giving upgrade level 3.
 */
using System;

public class CoffeeStandLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(CoffeeStand);
    }
}

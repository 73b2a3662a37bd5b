/*
 * Unique-quality card whose building type is WaterMill, giving upgrade level 3.
 */
using System;

public class WaterMillLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(WaterMill);
    }
}

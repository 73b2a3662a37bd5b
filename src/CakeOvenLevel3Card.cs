/*
 * Unique-quality card whose building type is CakeOven, giving upgrade level 3.
 */
using System;

public class CakeOvenLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(CakeOven);
    }
}

/*
 * Unique-quality card whose building type is Grill, giving upgrade level 3.
 */
using System;

public class GrillLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Grill);
    }
}

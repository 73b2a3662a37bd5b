/*
 * Unique-quality card whose building type is Well, giving upgrade level 3.
 */
using System;

public class WellLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Well);
    }
}

/*
 * Unique-quality card whose building type is Loom, giving upgrade level 3.
 */
using System;

public class LoomLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Loom);
    }
}

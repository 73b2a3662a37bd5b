/*
 * Unique-quality card whose building type is Fisherman, giving upgrade level 3.
 */
using System;

public class FishermanLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Fisherman);
    }
}

/*
 * Unique-quality card whose building type is Henhouse, giving upgrade level 3.
 */
using System;

public class HenhouseLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Henhouse);
    }
}

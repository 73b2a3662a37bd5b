/*
 * Unique-quality card whose building type is Beehive, giving upgrade level 3.
 */
using System;

public class BeehiveLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Beehive);
    }
}

/*
 * Unique-quality card whose building type is Windmill, giving upgrade level 3.
 */
using System;

public class WindmillLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Windmill);
    }
}

/*
 * Unique-quality card whose building type is Stove, giving upgrade level 3.
 */
using System;

public class StoveLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Stove);
    }
}

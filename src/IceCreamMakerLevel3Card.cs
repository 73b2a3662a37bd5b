/*
 * Unique-quality card whose building type is IceCreamMaker, giving upgrade level 3.
 */
using System;

public class IceCreamMakerLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(IceCreamMaker);
    }
}

/*
 * Common-quality card whose building type is IceCreamMaker, giving upgrade level 1.
 */
using System;

public class IceCreamMakerLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(IceCreamMaker);
    }
}

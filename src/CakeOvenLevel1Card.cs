/*
 * Common-quality card whose building type is CakeOven, giving upgrade level 1.
 */
using System;

public class CakeOvenLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(CakeOven);
    }
}

/*
 * Common-quality card whose building type is Grill, giving upgrade level 1.
 */
using System;

public class GrillLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Grill);
    }
}

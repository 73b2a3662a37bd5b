/*
 * Common-quality card whose building type is WaterMill, giving upgrade level 1.
 */
using System;

public class WaterMillLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(WaterMill);
    }
}

/*
 * Common-quality card whose building type is Well, giving upgrade level 1.
 */
using System;

public class WellLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Well);
    }
}

/*
 * Common-quality card whose building type is Henhouse, giving upgrade level 1.
 */
using System;

public class HenhouseLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Henhouse);
    }
}

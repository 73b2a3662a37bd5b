/*
 * Common-quality card whose building type is Beehive, giving upgrade level 1.
 */
using System;

public class BeehiveLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Beehive);
    }
}

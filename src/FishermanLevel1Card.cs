/*
 * Common-quality card whose building type is Fisherman, giving upgrade level 1.
 */
using System;

public class FishermanLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Fisherman);
    }
}

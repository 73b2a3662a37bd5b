/*
 * Common-quality card whose building type is Loom, giving upgrade level 1.
 */
using System;

public class LoomLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Loom);
    }
}

/*
 * Common-quality card whose building type is Cowshed, giving upgrade level 1.
 */
using System;

public class CowshedLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Cowshed);
    }
}

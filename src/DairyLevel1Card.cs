/*
 * Common-quality card whose building type is Dairy, giving upgrade level 1.
 */
using System;

public class DairyLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Dairy);
    }
}

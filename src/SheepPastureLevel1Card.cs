/*
 * Common-quality card whose building type is SheepPasture, giving upgrade level 1.
 */
using System;

public class SheepPastureLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(SheepPasture);
    }
}

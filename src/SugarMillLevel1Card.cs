/*
 * Common-quality card whose building type is SugarMill, giving upgrade level 1.
 */
using System;

public class SugarMillLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(SugarMill);
    }
}

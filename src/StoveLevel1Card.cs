/*
 * Common-quality card whose building type is Stove, giving upgrade level 1.
 */
using System;

public class StoveLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Stove);
    }
}

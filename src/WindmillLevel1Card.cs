/*
 * Common-quality card whose building type is Windmill, giving upgrade level 1.
 */
using System;

public class WindmillLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Windmill);
    }
}

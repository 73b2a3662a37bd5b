/*
 * Common-quality card whose building type is Pigpen, giving upgrade level 1.
 */
using System;

public class PigpenLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Pigpen);
    }
}

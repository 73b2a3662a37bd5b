/*
 * Rare-quality card whose building type is Pigpen, giving upgrade level 2.
 */
using System;

public class PigpenLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Pigpen);
    }
}

/*
 * Unique-quality card whose building type is Pigpen, giving upgrade level 3.
 */
using System;

public class PigpenLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Pigpen);
    }
}

/*
 * Unique-quality card whose building type is Dairy, giving upgrade level 3.
 */
using System;

public class DairyLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Dairy);
    }
}

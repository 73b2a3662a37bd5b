/*
 * Unique-quality card whose building type is SheepPasture, giving upgrade level 3.
 */
using System;

public class SheepPastureLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(SheepPasture);
    }
}

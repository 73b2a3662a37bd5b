/*
 * Rare-quality card whose building type is SheepPasture, giving upgrade level 2.
 */
using System;

public class SheepPastureLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(SheepPasture);
    }
}

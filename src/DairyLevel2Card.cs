/*
 * Rare-quality card whose building type is Dairy, giving upgrade level 2.
 */
using System;

public class DairyLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Dairy);
    }
}

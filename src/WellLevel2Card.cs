/*
 * Rare-quality card whose building type is Well, giving upgrade level 2.
 */
using System;

public class WellLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Well);
    }
}

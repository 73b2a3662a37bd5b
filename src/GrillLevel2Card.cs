/*
 * Rare-quality card whose building type is Grill, giving upgrade level 2.
 */
using System;

public class GrillLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Grill);
    }
}

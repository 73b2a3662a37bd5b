/*
 * Rare-quality card whose building type is WaterMill, giving upgrade level 2.
 */
using System;

public class WaterMillLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(WaterMill);
    }
}

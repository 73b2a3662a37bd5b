/*
 * Rare-quality card whose building type is CakeOven, giving upgrade level 2.
 */
using System;

public class CakeOvenLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(CakeOven);
    }
}

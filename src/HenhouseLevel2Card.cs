/*
 * Rare-quality card whose building type is Henhouse, giving upgrade level 2.
 */
using System;

public class HenhouseLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Henhouse);
    }
}

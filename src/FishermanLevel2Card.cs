/*
 * Rare-quality card whose building type is Fisherman, giving upgrade level 2.
 */
using System;

public class FishermanLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Fisherman);
    }
}

/*
 * Rare-quality card whose building type is Loom, giving upgrade level 2.
 */
using System;

public class LoomLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Loom);
    }
}

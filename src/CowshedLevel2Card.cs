/*
 * Rare-quality card whose building type is Cowshed, giving upgrade level 2.
 */
using System;

public class CowshedLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Cowshed);
    }
}

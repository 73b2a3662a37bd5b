/*
 * Unique-quality card whose building type is Cowshed, giving upgrade level 3.
 */
using System;

public class CowshedLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Cowshed);
    }
}

/*
 * Rare-quality card whose building type is Windmill, giving upgrade level 2.
 */
using System;

public class WindmillLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Windmill);
    }
}

/*
 * Rare-quality card whose building type is IceCreamMaker, giving upgrade level 2.
 */
using System;

public class IceCreamMakerLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(IceCreamMaker);
    }
}

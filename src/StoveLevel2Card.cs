/*
 * Rare-quality card whose building type is Stove, giving upgrade level 2.
 */
using System;

public class StoveLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Stove);
    }
}

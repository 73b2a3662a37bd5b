/*
 * Rare-quality card whose building type is PieOven, giving upgrade level 2.
 */
using System;

public class PieOvenLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(PieOven);
    }
}

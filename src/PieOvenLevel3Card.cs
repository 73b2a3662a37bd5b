/*
 * Unique-quality card whose building type is PieOven, giving upgrade level 3.
 */
using System;

public class PieOvenLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(PieOven);
    }
}

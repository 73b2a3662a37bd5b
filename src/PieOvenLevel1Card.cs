/*
 * Common-quality card whose building type is PieOven, giving upgrade level 1.
 */
using System;

public class PieOvenLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(PieOven);
    }
}

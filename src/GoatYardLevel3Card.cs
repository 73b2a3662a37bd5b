/*
 * Unique-quality card whose building type is GoatYard, giving upgrade level 3.
 */
using System;

public class GoatYardLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(GoatYard);
    }
}

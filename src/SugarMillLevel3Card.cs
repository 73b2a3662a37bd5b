/*
 * Unique-quality card whose building type is SugarMill, giving upgrade level 3.
 */
using System;

public class SugarMillLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(SugarMill);
    }
}

/*
 * Rare-quality card whose building type is SugarMill, giving upgrade level 2.
 */
using System;

public class SugarMillLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(SugarMill);
    }
}

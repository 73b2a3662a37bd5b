/*
 * Rare-quality card whose building type is GoatYard, giving upgrade level 2.
 */
using System;

public class GoatYardLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(GoatYard);
    }
}

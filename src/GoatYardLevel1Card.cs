/*
 * Common-quality card whose building type is GoatYard, giving upgrade level 1.
 */
using System;

public class GoatYardLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(GoatYard);
    }
}

/*
 * Rare-quality card whose building type is Beehive, giving upgrade level 2.
 */
using System;

public class BeehiveLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Beehive);
    }
}

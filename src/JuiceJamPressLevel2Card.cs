/*
 * Rare-quality card whose building type is JuiceJamPress, giving upgrade level 2.
 */
using System;

public class JuiceJamPressLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(JuiceJamPress);
    }
}

/*
 * Common-quality card whose building type is JuiceJamPress, giving upgrade level 1.
 */
using System;

public class JuiceJamPressLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(JuiceJamPress);
    }
}

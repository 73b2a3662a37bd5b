/*
 * Unique-quality card whose building type is JuiceJamPress, giving upgrade level 3.
 */
using System;

public class JuiceJamPressLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(JuiceJamPress);
    }
}

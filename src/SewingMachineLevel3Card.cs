/*
 * Unique-quality card whose building type is SewingMachine, giving upgrade level 3.
 */
using System;

public class SewingMachineLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(SewingMachine);
    }
}

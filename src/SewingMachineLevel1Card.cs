/*
 * Common-quality card whose building type is SewingMachine, giving upgrade level 1.
 */
using System;

public class SewingMachineLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(SewingMachine);
    }
}

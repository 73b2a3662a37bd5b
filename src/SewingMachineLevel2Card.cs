/*
 * Rare-quality card whose building type is SewingMachine, giving upgrade level 2.
 */
using System;

public class SewingMachineLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(SewingMachine);
    }
}

/*
 * Common-quality card whose building type is CandyMachine, giving upgrade level 1.
 */
using System;

public class CandyMachineLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(CandyMachine);
    }
}

/*
 * Rare-quality card whose building type is CandyMachine, giving upgrade level 2.
 */
using System;

public class CandyMachineLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(CandyMachine);
    }
}

/*
 * Unique-quality card whose building type is CandyMachine, giving upgrade level 3.
 */
using System;

public class CandyMachineLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(CandyMachine);
    }
}

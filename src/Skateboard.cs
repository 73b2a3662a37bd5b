/*
 * A unique rideable skateboard toy, played through ToyVehiclePlayController with the pet skating.
 */
using UnityEngine;
using System;

public class Skateboard : VehicleToy, CollectibleUnique {
    public override Type GetControllerType() { return typeof(ToyVehiclePlayController); }
    public override string GetAnimatorParameterName() { return "IsSkating"; }
}

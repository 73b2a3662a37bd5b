/*
 * A unique rideable scooter toy, played through ToyVehiclePlayController with the pet skating.
 */
using UnityEngine;
using System;

public class Scooter : VehicleToy, CollectibleUnique {
    public override Type GetControllerType() { return typeof(ToyVehiclePlayController); }
    public override string GetAnimatorParameterName() { return "IsSkating"; }
}

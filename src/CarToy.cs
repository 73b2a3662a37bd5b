/*
 * A unique rideable car toy, played through ToyVehiclePlayController with the pet sitting.
 */
using UnityEngine;
using System;

public class CarToy : VehicleToy, CollectibleUnique {
    public override Type GetControllerType() { return typeof(ToyVehiclePlayController); }
    public override string GetAnimatorParameterName() { return "IsSitting"; }
}

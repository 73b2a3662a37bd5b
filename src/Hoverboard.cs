/*
 * A unique rideable hoverboard toy, played through ToyVehiclePlayController with the pet sitting.
 */
using UnityEngine;
using System;

public class Hoverboard : VehicleToy, CollectibleUnique {
    public override Type GetControllerType() { return typeof(ToyVehiclePlayController); }
    public override string GetAnimatorParameterName() { return "IsSitting"; }
}

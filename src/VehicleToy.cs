/*
 * Base for rideable toys; it names the animator flag that is set while riding.
 */
using UnityEngine;
using UnityEngine.AI;

public abstract class VehicleToy : Toy {
    public abstract string GetAnimatorParameterName();
}

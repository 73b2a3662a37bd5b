/*
 * A* movement for rideable toys at speed 2 with no wait interval. It moves only while the engine
 * is on. A target counts as reached within 0.1 units, and a rotation within 15 degrees.
 */
using UnityEngine;
using UnityEngine.AI;

public class ToyVehicleMovementController : AstarMovementController {
    private ToyVehicle _vehicle;

    public override void Awake() {
        _vehicle = GetComponent<ToyVehicle>();
        base.Awake();
    }

    public override float GetMovementSpeed() {
        return 2.0f;
    }

    protected override float GetInterval() {
        return 0.0f;
    }

    public override bool CanMove() {
        return _vehicle.engineOn;
    }

    public override bool HasTargetPosition() {
        return Vector3.Distance(_rigidBody.position, _targetPosition) < 0.1f;
    }

    public override bool HasTargetRotation() {
        return Quaternion.Angle(_targetRotation, _rigidBody.rotation) <= 15.0f;
    }
}

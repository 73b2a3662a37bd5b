/*
 * Play with a rideable toy. The vehicle is placed on the nearest walkable A* node, the pet walks
 * to within two units and jumps onto the seat. Half a second after landing, the vehicle drives
 * with the pet parented to it. Entering ATTENTION or calling Stop runs GetOut, which sets the pet
 * back on the ground and stops the engine two seconds later.
 */
using UnityEngine;
using System;

public class ToyVehiclePlayController : ToyController {
    private ToyVehicleComponent _toyComponent;
    private RigidbodyInterpolation _rigidbodyInterpolation;

    protected override void Spawn(Vector3 target, Action<GameObject> callback) {
        ObjectPool.GetObjectAsync<GameObject>(toy.GetPrefabName(), go => {
            // The target snaps to the nearest walkable graph node, measured in XZ, so the vehicle
            // stands on the navigable area.
            target = (Vector3)AstarPath.active.GetNearest(target, new NNConstraint { distanceXZ = true, walkable = true }).node.position;
            go.transform.position = target;
            _toyComponent = go.GetOrAddComponent<ToyVehicleComponent>();
            _toyComponent.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            _toyComponent.OnSpawn();
            callback(go);
        });
    }

    /// <summary>
    /// The base is not called, so no tracking coroutine runs for vehicles. With the pet at the
    /// origin and the vehicle at (5,0,0), the distance of 5 exceeds 2 and the pet runs to (3,0,0).
    /// Within 2 units the pet stays where it is.
    /// </summary>
    protected override void OnToySpawned(GameObject go) {
        Vector3 distance = go.transform.position - _animal.transform.position;
        Vector3 runTo = go.transform.position - distance.normalized * 2.0f;
        if(distance.magnitude > (distance.normalized * 2.0f).magnitude) {
            _animal.movement.MoveToTarget(runTo, true);
        }
        // The jump waits until the pet has stopped moving.
        RunWhen(JumpIntoVehicle, () => !_animal.movement.isMoving);
    }

    private void JumpIntoVehicle() {
        _animal.Jump(_toyComponent.petPosition.position, OnJumped);
        // PLAYING is set at takeoff, so the play timer starts before the pet lands.
        SetState(State.PLAYING);
    }

    private void OnJumped() {
        // The state may change during the jump, so the pet is seated only if play is still
        // running.
        if(state == State.PLAYING) {
            _animal.movement.SetRotation(_toyObject.transform.rotation);
            _animal.ExitIdleAnimation();
            _animal.animator.SetBool(_toyComponent.vehicleToy.GetAnimatorParameterName(), true);
            _animal.transform.SetParent(_toyComponent.petParent, true);
            Rigidbody rigidbody = _animal.GetComponent<Rigidbody>();
            // The pet's interpolation setting is saved here and restored by GetOut.
            _rigidbodyInterpolation = rigidbody.interpolation;
            rigidbody.interpolation = RigidbodyInterpolation.None;
            Invoke(StartRide, 0.5f);
        }
    }

    private void StartRide() {
        if(state == State.PLAYING) {
            _animal.movement.StopMoving();
            _toyObject.GetComponent<ToyVehicle>().Drive();
        }
    }

    private void GetOut() {
        _animal.movement.StopMoving();
        _animal.animator.SetBool(_toyComponent.vehicleToy.GetAnimatorParameterName(), false);
        // Only a pet still seated is moved back under the map and lowered to the ground.
        if(_animal.transform.parent == _toyComponent.petParent) {
            _animal.transform.position = StayOnGround();
        }
        _animal.GetComponent<Rigidbody>().interpolation = _rigidbodyInterpolation;
        // The engine stops two seconds after the pet gets out.
        Invoke(() => _toyObject.GetComponent<ToyVehicle>().StopEngine(), 2.0f);
    }

    protected override void OnStateChanged(State state) {
        // GetOut runs before the base handling, which starts the pet's attention mode.
        if(state == State.ATTENTION) {
            GetOut();
        }
        base.OnStateChanged(state);
    }

    private Vector3 StayOnGround() {
        // Reparenting keeps the world position; only the height is then set to zero.
        _animal.transform.SetParent(GameController.map.transform, true);
        Vector3 petPosition = _animal.transform.position;
        petPosition.y = 0;
        return petPosition;
    }

    public override void Stop() {
        // Pending jump and ride calls are cancelled, so a stopped round cannot seat the pet again.
        CancelInvoke(JumpIntoVehicle);
        CancelInvoke(StartRide);
        GetOut();
        base.Stop();
    }

    public override void Destroy() {
        _toyObject.GetComponent<ToyVehicle>().StopEngine();
        base.Destroy();
    }
}

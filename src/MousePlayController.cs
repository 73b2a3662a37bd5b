/*
 * Fetch play with a wind-up mouse. The mouse is placed at the ground point instead of being
 * thrown, and it starts running 0.05 seconds later. It is stopped where the pet catches it. On
 * Stop it is set upright, put back on the ground at the catch point if play ended in ATTENTION,
 * and left kinematic.
 */
using UnityEngine;
using System;

#pragma warning disable 0168

public class MousePlayController : FetchPlayController {
    private Vector3 _catchPosition;
    private MouseMoveController _mouseMove;

    protected override void Spawn(Vector3 ground, Action<GameObject> callback) {
        ObjectPool.GetObjectAsync<GameObject>(toy.GetPrefabName(), (toyObject) => {
            toyObject.transform.position = ground;
            _mouseMove = toyObject.GetComponent<MouseMoveController>();
            Rigidbody rigidbody = toyObject.GetComponent<Rigidbody>();
            rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            Invoke(StartMoving, 0.05f);
            callback(toyObject);
        });
    }

    private void StartMoving() {
        // The mover reference comes from the spawn callback.
        if(_mouseMove != null) {
            _mouseMove.StartMoving();
        }
    }

    protected override void InsertIntoMouth() {
        CancelInvoke(StartMoving);
        // The catch point is saved so that Stop can restore it.
        _catchPosition = _toyObject.transform.position;
        _mouseMove.StopMoving();
        base.InsertIntoMouth();
    }

    public override void Stop() {
        CancelInvoke(StartMoving);
        // Only the height is zeroed, so the restored point keeps the catch X and Z.
        _catchPosition.y = 0.0f;
        // The state is read before base.Stop runs.
        if(state == State.ATTENTION) {
            _toyObject.transform.position = _catchPosition;
        }
        _toyObject.transform.rotation = Quaternion.identity;
        _mouseMove.StopMoving();
        base.Stop();
        _toyObject.GetComponent<Rigidbody>().isKinematic = true;
    }
}

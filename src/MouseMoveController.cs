/*
 * Movement for the wind-up mouse: an A* mover at speed 3 with no wait interval. It treats its
 * rotation as always reached and ignores trigger collisions. While moving it spins its key and
 * loops a winding sound, and it picks map positions at ground height.
 */
using UnityEngine;

public class MouseMoveController : AstarMovementController {
    private HoveringObject _key;

    public override void Awake() {
        base.Awake();
        _key = GetComponentInChildren<HoveringObject>();
    }

    public override float GetMovementSpeed() {
        return 3.0f;
    }

    protected override float GetInterval() {
        return 0.0f;
    }

    public override bool HasTargetRotation() {
        return true;
    }

    protected override void HandleTrigerCollision(Collider other) {

    }

    protected override void SetIsMoving(bool moving) {
        base.SetIsMoving(moving);
        // The key spins only while the mouse moves. When movement ends, the sound playing on this
        // object is stopped.
        _key.rotationEnabled = moving;
        if(moving) {
            SoundManager.instance.Play("windingToy", gameObject, loop: true);
        }
        else {
            SoundManager.instance.Stop(gameObject);
        }
    }

    protected override Vector3 PickPositionFromMap(Vector3 currentPosition) {
        currentPosition.y = 0.0f;
        return base.PickPositionFromMap(currentPosition);
    }
}

/*
 * Play in which the pet pushes the toy around. The pet's solid colliders are enabled while playing
 * so that it physically hits the toy. The first hit by this pet switches to PLAYING. The colliders
 * are disabled again on ATTENTION or DROPPED.
 */
using UnityEngine;

public class PushingToyController : ToyController {
    protected override void Awake() {
        base.Awake();
        SetPhysicalCollidersEnabled(true);
    }

    private void SetPhysicalCollidersEnabled(bool enable) {
        Collider[] colliders = _animal.GetComponents<Collider>();
        foreach(Collider collider in colliders) {
            // Trigger colliders are left alone; only solid ones are switched.
            if(!collider.isTrigger) {
                collider.enabled = enable;
            }
        }
    }

    protected override void OnToyCollided(ToyComponent toy, Collision collision) {
        base.OnToyCollided(toy, collision);
        // Only collisions from this controller's own pet on the Animals layer count. Repeated hits
        // keep PLAYING without restarting its timer, because SetState skips an unchanged state.
        if(collision.gameObject.layer == _animalsLayer && collision.gameObject.GetComponent<Animal>() == _animal) {
            SetState(State.PLAYING);
        }
    }

    protected override void OnStateChanged(State state) {
        base.OnStateChanged(state);
        if(state == State.ATTENTION || state == State.DROPPED) {
            SetPhysicalCollidersEnabled(false);
        }
    }

    protected override void OnToySpawned(GameObject go) {
        base.OnToySpawned(go);
        go.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Continuous;
    }
}

/*
 * A pushable spring toy that bounces off the pet. A slow spring hit by the pet gets an upward
 * push. A hit on the pet, or any fast vertical impact, starts a coroutine that rolls the spring
 * around X until it is upright.
 */
using UnityEngine;
using System;
using System.Collections;

public class Spring : Toy, CollectibleUnique {
    public override Type GetControllerType() { return typeof(PushingToyController); }
}

public class SpringComponent : ToyComponent {
    public float selfBounceForce = 10.0f;

    protected override void OnCollisionEnter(Collision collision) {
        base.OnCollisionEnter(collision);
        Bump(collision.gameObject.layer == _animalsLayer);
    }

    private void Bump(bool onAnimal) {
        // A vertical speed below 5 counts as slow.
        bool underThreshold = Mathf.Abs(rigidbody.velocity.y) < 5.0f;
        if(onAnimal) {
            if(underThreshold) {
                // The force is scaled by the project-wide rigidbody force factor.
                rigidbody.AddForce(Vector3.up * selfBounceForce * Utils.rigidbodyForceFactor);
            }
        }
        if(onAnimal || !underThreshold) {
            StartCoroutine(Rotate());
        }
    }

    IEnumerator Rotate() {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        float start = rigidbody.rotation.eulerAngles.x;
        // The step starts where the current X angle lies on 0 to 360 and grows by 0.05 each
        // physics step. From 90 degrees it starts at 0.25 and reaches 360, which is identity,
        // after 15 steps. The Y and Z angles are set to zero from the first step.
        float step = start / 360.0f;
        do {
            step = Mathf.Clamp(step + 0.05f, 0, 1);
            Quaternion rot = Quaternion.Euler(Mathf.Lerp(start, 360.0f, step), 0, 0);
            rigidbody.MoveRotation(rot);
            yield return wait;
        }
        while (rigidbody.rotation != Quaternion.identity);
    }
}

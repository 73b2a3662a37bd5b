/*
 * Holds seat, parent and animator references for a rideable toy. Any reference left unset in the
 * inspector is filled from the object's own children. It also plays the ShowUp animation on spawn.
 */
using UnityEngine;

public class ToyVehicleComponent : ToyComponent {
    public Transform petPosition;
    public Transform petParent;
    public Animator animator;

    protected override void Awake() {
        base.Awake();
        if(petPosition == null) {
            petPosition = transform.Find("Pet");
        }

        if(petParent == null) {
            // Without a separate parent, the pet is attached to the seat itself.
            petParent = petPosition;
        }

        if(animator == null) {
            animator = GetComponentInChildren<Animator>();
        }
    }

    public void OnSpawn() {
        if(animator) {
            animator.Play("ShowUp");
        }
    }

    /// <summary>
    /// This is null when the toy is not a VehicleToy.
    /// </summary>
    public VehicleToy vehicleToy { get { return toy as VehicleToy; } }
}

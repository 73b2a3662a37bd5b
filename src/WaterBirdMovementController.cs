using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Sails on the water surface, panics at fast hits and at sounds not made by animals.
/// </summary>
public class WaterBirdMovementController : AnimalMovementController, WaterImpactListener {
    MeshRenderer _model;
    Material _defaultMaterial;
    LayerMask _ignoreSoundMask;

    public override void Awake() {
        base.Awake();
        _model = GetComponentInChildren<MeshRenderer>();
        _defaultMaterial = _model.sharedMaterial;
        // Objects on the Animals layer are ignored for both hits and sounds.
        _ignoreSoundMask = LayerMask.GetMask("Animals");
    }

    protected override Vector3 GetNewPosition(float t) {
        Vector3 position = Vector3.Lerp(_startPosition, _targetPosition, t);
        // Floats 0.1 below the water level at each point along the path.
        position.y = WaterController.instance.GetWaterLevel(position) - 0.1f;
        return position;
    }

    protected override bool ChooseDirection(List<Vector3> possibleDirections, float distance, out Vector3 direction) {
        var forward = transform.forward;
        possibleDirections.Sort((lv, rv) => Vector3.Angle(forward, lv).CompareTo(Vector3.Angle(forward, rv)));
        // Picks one of the 6 directions closest to forward, or fewer if fewer exist, so turns stay
        // gentle.
        int index = Random.Range(0, Mathf.Min(possibleDirections.Count, 6));
        direction = possibleDirections[index];
        return true;
    }

    /// <summary>
    /// Compares only x and z, because y follows the water level.
    /// </summary>
    public override bool HasTargetPosition() {
        Vector3 position = _rigidBody.position;
        return Mathf.Abs(position.x - _targetPosition.x) < 0.1f &&
               Mathf.Abs(_rigidBody.position.z - _targetPosition.z) < 0.1f;
    }

    protected override bool IsAtDestination()
    {
        return HasTargetPosition();
    }

    /// <summary>
    /// Never walk in intervals (since this is a sailing controller)
    /// </summary>
    /// <returns>The interval.</returns>
    protected override float GetInterval() {
        return 0;
    }

    protected override int GetPickRaycastsCount() {
        return 12;
    }

    protected override void OnPanic(bool panic) {
        base.OnPanic(panic);

        // Temporal solution until we have a fast alternative
        if(panic) {
            // Using .material creates an instance. Calm restores the shared default material.
            _model.material.SetFloat("_Speed", 6f );
            _turnSmoothing = 8f;
        } else {
            _model.material = _defaultMaterial;
            _turnSmoothing = 1f;
        }
    }

    protected override void HandleTrigerCollision(Collider other) {
        // Base class
        base.HandleTrigerCollision(other);

        // No sound, ignore
        var sourceRigidBody = other.gameObject.GetComponentInParent<Rigidbody>();
        if( sourceRigidBody == null || Utils.MatchesLayerMask(sourceRigidBody.gameObject, _ignoreSoundMask)) return;

        // Only hits faster than 1f{m/s}
        float velocity = sourceRigidBody.velocity.sqrMagnitude;
        // This compares the squared speed, so the limit of 1 means 1 m/s.
        if (velocity > 1f) {
            // Evaluate what to do, either walk away or keep eating
            _animal.Panic();
        }

    }

    public void OnImpactSound(Sound<WaterImpactListener> sound) {
        // Don't panic on sounds from other animals, otherwise very low chance of eating (because there are two birds)
        if( sound.source == null || !Utils.MatchesLayerMask( sound.source, _ignoreSoundMask ) ) {
            _animal.Panic();
        }
    }

    protected override bool NeedsJump(Vector3 target) {
        // Water movement foes not need jump methods
        return false;
    }
}

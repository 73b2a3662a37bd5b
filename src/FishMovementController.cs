/*
 * Drives a fish model that wanders inside a horizontal box and flees from water impacts, on top of
 * the base controller's steering. The box comes from the serialized collider, from a 3-unit cube
 * around the start position, or from callers through SetBounds and MoveAround. CanTakeDirection
 * rejects any step whose endpoint leaves the box in X and Z. Panic settings raise speed and turn
 * smoothing and set the shader's _Speed on a per-renderer material, while calm settings restore
 * the shared material. Stopping clears panic, and reaching a destination drops the fast settings
 * unless the panic flag is still set.
 */
using UnityEngine;

public class FishMovementController : MovementController, WaterImpactListener
{
    [SerializeField]
    private Collider _boundingCollider;

    [SerializeField]
    private float _movementSpeed = 1;

    private Bounds _bounds;

    private MeshRenderer _model;
    
    private Material _defaultMaterial;

    private bool _inPanic;

	public override void Awake()
	{
		base.Awake();

        _model = transform.GetChild(0).GetComponent<MeshRenderer>();
	    // The shared material is kept so calm mode can swap it back, because writing through
	    // `_model.material` in panic mode gives the renderer its own material instance.
	    _defaultMaterial = _model.sharedMaterial;
	    if (_boundingCollider)
		{
			_bounds = _boundingCollider.bounds;
		}
		else
		{
			_bounds = new Bounds(transform.position, Vector3.one * 3);
		}
	}

	public void SetBounds (Bounds bounds)
	{
		_bounds = bounds;
	}

	public void SetVisible (bool visible)
	{
		_model.enabled = visible;
	}

	public void MoveAround (Vector3 refPoint)
	{
		_bounds = new Bounds (refPoint, Vector3.one * 3);
        SetInPanic(true);
		StartMoving(0.1f);
	}

	public void OnImpactSound(Sound<WaterImpactListener> sound)
	{
		Vector3 direction = sound.sourcePoint - transform.position;
		// The flee vector points away from the sound's source and its length is the sound's range:
		// a source 2 units east with range 5 gives a target 5 units west.
		RunAway(-direction.normalized * sound.GetRange());
	}

	public virtual void RunAway (Vector3 direction) {
        SetPanicMovementEnabled(true);
		MoveToTarget(_rigidBody.position + direction, true);
	}
    
    public void SetInPanic(bool inPanic)
    {
        SetPanicMovementEnabled(inPanic);
        _inPanic = inPanic;
    }

    protected void SetPanicMovementEnabled(bool enabled)
    {
        if (enabled)
        {
            _model.material.SetFloat("_Speed", 4f);
            _movementSpeed = 4f;
            _turnSmoothing = 8f;
        }
        else
        {
            _model.material = _defaultMaterial;
            _movementSpeed = 1f;
            _turnSmoothing = 5f;
        }
    }
	
	protected override void OnDestinationReached()
	{
        base.OnDestinationReached();
        // RunAway enables the fast settings without setting the flag, so a flee ends here, while a
        // MoveAround panic keeps the fast settings until movement stops.
        if (!_inPanic && _movementSpeed > 1f)
        {
            SetPanicMovementEnabled(false);
        }
	}

	protected override void SetIsMoving (bool moving)
	{
        base.SetIsMoving(moving);
	    _rigidBody.interpolation = moving ? RigidbodyInterpolation.Extrapolate : RigidbodyInterpolation.None;
        // Every stop clears panic and syncs transforms to physics, so the rigidbody matches the
        // last interpolated pose.
        if (!moving)
		{
            SetInPanic(false);
            Utils.PhysicsSyncTransforms();
		}
	}

	public override bool HasTargetRotation ()
	{
		return Quaternion.Angle(_targetRotation, _rigidBody.rotation) <= 20;
	}

    public override float GetMovementSpeed()
	{
        return _movementSpeed;
	}

	protected override int GetMovementRange ()
	{
		return (int)_raycastLength;
	}
	
	protected override bool CheckForCollision(Vector3 origin, Vector3 direction)
    {
        return false;
    }
	
	protected override bool CanTakeDirection(Vector3 direction, float distance)
	{
        Vector3 destination = _rigidBody.position + direction * distance;
        return Utils.ContainsXZ(_bounds, destination);
	}
}

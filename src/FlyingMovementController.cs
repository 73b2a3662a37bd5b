using System;
using UnityEngine;

/// <summary>
/// Unparents from the animal to fly, bobs up and down around a target height, and never collides.
/// </summary>
public class FlyingMovementController : AnimalMovementController  {

	[SerializeField] private float AMPLITUDE = 1f, FLY_HEIGHT = 4f;

	/// <summary>
	/// Only turns of 30 to 60 degrees are accepted, so routes do not cross.
	/// </summary>
	[SerializeField] private float _turnAngleMin = 30f;																// restrict turns to 30 degrees at least
	[SerializeField] private float _turnAngleMax = 60f;																// otherwise cross air routes may happen

	[SerializeField] private float _flyOffDelayMin = 5f;															// delay in stand by mode
	[SerializeField] private float _flyOffDelayMax = 15f;															// delay in stand by mode

	private float _currentHeight;
	private float _verticalSpeed = 0.8f;

	private bool _isFlying;

	protected virtual float GetAmplitude()
	{
		return AMPLITUDE;
	}

	protected virtual float GetFlyHeight()
	{
		return FLY_HEIGHT;
	}

	public override void Awake() {
		base.Awake();
	}
		
	/// <summary>
	/// Every enable stops movement and schedules a fly-off 5 to 15 s later.
	/// </summary>
	protected virtual void  OnEnable() {
		StopMoving();
		// initial flight off time
		Invoke("FlyOff", UnityEngine.Random.Range(_flyOffDelayMin, _flyOffDelayMax));
	}

	void OnDisable() {
		_isFlying = false;
	}

	/// <summary>
	/// Cancels the pending scheduled fly-off so it cannot fire a second time.
	/// </summary>
	public void FlyOff(){
		// Cancel the schedule FlyOff function which is invoked in the initial flight
		CancelInvoke("FlyOff");
		// Needs a parent: once unparented, later calls do nothing.
		if(transform.parent != null && CanMove()) {
			_isFlying = true;
			// Calculate initial flying height, always start from the same height
			_currentHeight = transform.parent.transform.position.y;
			// Unparent the custom movement controller object from the animal
			transform.SetParent(null, true);
			// Turn physics on
			StartMoving();
		}
	}

	public override void MoveToTarget(Vector3 target, bool ignoreY = false){
		// Never ignore Y on flyer movements
		base.MoveToTarget(target, false);
	}

	/// <summary>
	/// Compares only x and z, because the height keeps changing while flying.
	/// </summary>
	public override bool HasTargetPosition(){
		Vector3 position = _rigidBody.position;
		return Mathf.Abs(position.x - _targetPosition.x) < 0.1f && Mathf.Abs(_rigidBody.position.z - _targetPosition.z) < 0.1f;
	}

	protected override bool IsAtDestination(){
        return HasTargetPosition();	
	}


	/// <summary>
	/// Height eases 1% per frame toward the fly height, plus a sine bob of the set amplitude.
	/// </summary>
	protected override Vector3 GetNewPosition(float t ) {
		// Dont follow a straight line
		Vector3 newPosition = base.GetNewPosition (t);				

		// Change height to mimick actual flight
		_currentHeight = Mathf.Lerp(_currentHeight, GetFlyHeight(), 0.01f);

		newPosition.y = _currentHeight +  Mathf.Sin(Time.time * _verticalSpeed) * GetAmplitude();

		return newPosition;
	}


	protected override bool CheckForCollision(Vector3 origin, Vector3 direction)
	{
		// Flying movements never collide
		return false;
	}

	/// <summary>
	/// Straight paths are rejected too: an angle of 0 is under the minimum.
	/// </summary>
	protected override bool CanTakeDirection(Vector3 direction, float distance) {
		float angle = Vector3.Angle(transform.forward, direction);
		return  angle >= (_turnAngleMin) && angle <= (_turnAngleMax);
	}

	/// <summary>
	/// Empty override, so trigger collisions never affect flyers.
	/// </summary>
	protected override void OnTriggerEnter(Collider other ) {
	}


	public bool isFlying{get { return _isFlying;} } 
}

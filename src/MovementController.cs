using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of all movers. A move first turns the body toward its target rotation, then carries it
/// along GetNewPosition, eased by an optional Interpolator. With auto location on, every arrival
/// schedules the next random leg (Walk) after GetInterval seconds.
/// </summary>
public abstract class MovementController : Handler {
	private const float ROTATION_TOLERANCE = 5f;
	private const float POSITION_TOLERANCE = 0.01f;

	[SerializeField] protected LayerMask _collisionMask;
	[SerializeField] protected float _raycastLength = 1f;
	[SerializeField] protected float _turnSmoothing = 5f;
	[SerializeField] protected bool _debugPositionPicker;

	protected Rigidbody _rigidBody;
	protected Vector3 _startPosition;
	protected Vector3 _targetPosition;
	protected Quaternion _targetRotation;
	protected float _speedMultiplier = 1f;
	/// <summary>
	/// Directions probed by the last position pick; true marks a blocked one.
	/// </summary>
	protected Dictionary<Vector3, bool> _rayCasts = new Dictionary<Vector3, bool>();
	/// <summary>
	/// Whether a move was under way or scheduled when movement was last stopped.
	/// </summary>
	protected bool _autoContinue;

	private Interpolator _interpolator;
	private bool _isMoving;
	private bool _autoLocation = true;
	private bool _arrivalCallback;
	private bool _pendingArrivalCallback;
	private float _progress = 1f;
	private float _distance;

	public virtual void Awake() {
		_rigidBody = GetComponent<Rigidbody>();
		if (_rigidBody == null) {
			_rigidBody = gameObject.AddComponent<Rigidbody>();
			_rigidBody.isKinematic = true;
		}
		_startPosition = _targetPosition = _rigidBody.position;
		_targetRotation = _rigidBody.rotation;
	}

	void FixedUpdate() {
		if (_rigidBody == null) return;

		if (Quaternion.Angle(_rigidBody.rotation, _targetRotation) > 0.1f) {
			_rigidBody.MoveRotation(Quaternion.Slerp(_rigidBody.rotation, _targetRotation, Mathf.Clamp01(_turnSmoothing * Time.fixedDeltaTime)));
		}

		if (!_isMoving) return;

		if (_progress < 1f) {
			// The body turns on the spot until it faces the target well enough.
			if (!HasTargetRotation()) return;

			float speed = GetMovementSpeed() * _speedMultiplier;
			_progress = Mathf.Min(1f, _progress + speed * Time.fixedDeltaTime / _distance);
			float t = _interpolator != null ? _interpolator.GetInterpolation(_progress) : _progress;
			_rigidBody.MovePosition(GetNewPosition(t));
		}

		if (_progress >= 1f && IsAtDestination()) {
			OnDestinationReached();
		}
	}

	#region moving

	/// <summary>
	/// Starts a random leg after GetInterval seconds.
	/// </summary>
	public void StartMoving() {
		StartMoving(GetInterval());
	}

	/// <summary>
	/// A zero delay starts on the next frame.
	/// </summary>
	public void StartMoving(float delay) {
		CancelInvoke(Walk);
		if (delay > 0f) {
			InvokeScaled(Walk, delay);
		} else {
			RunNextFrame(Walk);
		}
	}

	/// <summary>
	/// Moves to a free position picked around the body.
	/// </summary>
	public void Walk() {
		if (HasInteraction()) {
			if (_autoLocation) StartMoving();
			return;
		}
		MoveToTarget(PickPositionFromMap(_rigidBody.position));
	}

	/// <summary>
	/// Stops the current move and any scheduled leg; OnStop runs only if a move was under way.
	/// </summary>
	public void StopMoving() {
		_autoContinue = _isMoving || IsInvoked(Walk);
		CancelInvoke(Walk);
		if (_isMoving) {
			OnStop();
		}
	}

	/// <summary>
	/// Moves facing the target; with ignoreY the height stays as it is.
	/// </summary>
	public virtual void MoveToTarget(Vector3 target, bool ignoreY = true) {
		Vector3 direction = target - _rigidBody.position;
		direction.y = 0f;
		Quaternion rotation = direction.sqrMagnitude > 1e-6f ? Quaternion.LookRotation(direction) : _rigidBody.rotation;
		MoveToTarget(target, rotation, ignoreY);
	}

	/// <summary>
	/// With arrivalCallback, OnArrival runs when this move reaches its target.
	/// </summary>
	public void MoveToTarget(Vector3 target, bool arrivalCallback, bool ignoreY = true) {
		_pendingArrivalCallback = arrivalCallback;
		MoveToTarget(target, ignoreY);
	}

	/// <summary>
	/// Moves and turns to the given rotation. A target already reached ends the move at once.
	/// </summary>
	public virtual void MoveToTarget(Vector3 target, Quaternion targetRotation, bool ignoreY = true) {
		if (ignoreY) target.y = _rigidBody.position.y;

		_arrivalCallback = _pendingArrivalCallback;
		_pendingArrivalCallback = false;
		CancelInvoke(Walk);

		_startPosition = _rigidBody.position;
		_targetPosition = target;
		_targetRotation = targetRotation;
		_distance = Vector3.Distance(_startPosition, _targetPosition);
		_progress = _distance > 0f ? 0f : 1f;

		if (!_isMoving) SetIsMoving(true);

		if (_progress >= 1f && IsAtDestination()) {
			OnDestinationReached();
		}
	}

	public void SetRotation(Quaternion rotation) {
		_targetRotation = rotation;
	}

	public void SetRotation(Vector3 eulerAngles) {
		SetRotation(Quaternion.Euler(eulerAngles));
	}

	public void LookAtCamera() {
		StopMoving();
		SetRotation(Quaternion.identity);
	}

	/// <summary>
	/// Puts the body on the position at once, with no move pending there.
	/// </summary>
	public void SetStartPosition(Vector3 position) {
		transform.position = position;
		_rigidBody.position = position;
		_startPosition = _targetPosition = position;
	}

	/// <summary>
	/// Easing of the position along a leg; null moves linearly.
	/// </summary>
	public void SetInterpolator(Interpolator interpolator) {
		_interpolator = interpolator;
	}

	/// <summary>
	/// Off, an arrival does not start the next random leg.
	/// </summary>
	public void SetAutoLocation(bool autoLocation) {
		_autoLocation = autoLocation;
	}

	protected virtual void SetIsMoving(bool moving) {
		_isMoving = moving;
	}

	public virtual void OnStop() {
		SetIsMoving(false);
	}

	protected virtual void OnDestinationReached() {
		bool arrivalCallback = _arrivalCallback;
		_arrivalCallback = false;
		StopMoving();
		if (arrivalCallback) {
			OnArrival();
		}
		if (_autoLocation && CanMove()) {
			StartMoving();
		}
	}

	/// <summary>
	/// Runs on arrival of a move started with arrivalCallback.
	/// </summary>
	protected virtual void OnArrival() {
	}

	protected virtual Vector3 GetNewPosition(float t) {
		return Vector3.Lerp(_startPosition, _targetPosition, t);
	}

	#endregion

	#region position picking

	/// <summary>
	/// Probes GetPickRaycastsCount directions evenly around, from a random start angle, and lets
	/// ChooseDirection pick among the free ones. With none free the current position is kept.
	/// </summary>
	protected virtual Vector3 PickPositionFromMap(Vector3 currentPosition) {
		int count = GetPickRaycastsCount();
		float distance = Random.Range(1f, Mathf.Max(1f, GetMovementRange()));
		float startAngle = Random.Range(0f, 360f);
		Vector3 origin = currentPosition + Vector3.up * 0.2f;
		List<Vector3> possibleDirections = new List<Vector3>();

		if (_debugPositionPicker) _rayCasts.Clear();
		for (int i = 0; i < count; i++) {
			Vector3 direction = Quaternion.Euler(0f, startAngle + i * 360f / count, 0f) * Vector3.forward;
			bool blocked = CheckForCollision(origin, direction) || !CanTakeDirection(direction, distance);
			if (_debugPositionPicker) _rayCasts[direction] = blocked;
			if (!blocked) possibleDirections.Add(direction);
		}

		Vector3 chosen;
		if (ChooseDirection(possibleDirections, distance, out chosen)) {
			return currentPosition + chosen * distance;
		}
		return currentPosition;
	}

	protected virtual bool ChooseDirection(List<Vector3> possibleDirections, float distance, out Vector3 direction) {
		if (possibleDirections.Count == 0) {
			direction = Vector3.zero;
			return false;
		}
		direction = possibleDirections[Random.Range(0, possibleDirections.Count)];
		return true;
	}

	/// <summary>
	/// True when something on the collision mask is within the raycast length.
	/// </summary>
	protected virtual bool CheckForCollision(Vector3 origin, Vector3 direction) {
		return Physics.Raycast(origin, direction, _raycastLength, _collisionMask);
	}

	/// <summary>
	/// True when the whole way of the given distance is free.
	/// </summary>
	protected virtual bool CanTakeDirection(Vector3 direction, float distance) {
		return !Physics.Raycast(_rigidBody.position + Vector3.up * 0.2f, direction, distance, _collisionMask);
	}

	protected virtual int GetPickRaycastsCount() {
		return 8;
	}

	#endregion

	#region collisions

	protected virtual void OnTriggerEnter(Collider other) {
		HandleTrigerCollision(other);
	}

	/// <summary>
	/// Bumping into something on the collision mask ends the leg; wandering then picks a new way.
	/// </summary>
	protected virtual void HandleTrigerCollision(Collider other) {
		if (_isMoving && Utils.MatchesLayerMask(other.gameObject, _collisionMask)) {
			StopMoving();
			if (_autoLocation && CanMove()) {
				StartMoving();
			}
		}
	}

	#endregion

	#region state

	public virtual float GetMovementSpeed() {
		return 1f;
	}

	protected virtual int GetMovementRange() {
		return 10;
	}

	/// <summary>
	/// Pause between two random legs, in seconds.
	/// </summary>
	protected virtual float GetInterval() {
		return Random.Range(2f, 5f);
	}

	public virtual bool CanMove() {
		return true;
	}

	/// <summary>
	/// While true, no random leg starts.
	/// </summary>
	public virtual bool HasInteraction() {
		return false;
	}

	public virtual bool HasTargetRotation() {
		return Quaternion.Angle(_rigidBody.rotation, _targetRotation) <= ROTATION_TOLERANCE;
	}

	public virtual bool HasTargetPosition() {
		return Vector3.Distance(_rigidBody.position, _targetPosition) <= POSITION_TOLERANCE;
	}

	protected virtual bool IsAtDestination() {
		return HasTargetPosition() && HasTargetRotation();
	}

	public bool isMoving {
		get { return _isMoving; }
	}

	public LayerMask collisionMask {
		get { return _collisionMask; }
	}

	#endregion

	void OnDrawGizmosSelected() {
		if (!_debugPositionPicker || _rigidBody == null) return;
		foreach (var ray in _rayCasts) {
			Gizmos.color = ray.Value ? Color.red : Color.green;
			Gizmos.DrawRay(_rigidBody.position, ray.Key * _raycastLength);
		}
	}
}

using UnityEngine;

/// <summary>
/// Pet movement with rest points: the pet takes a rest point, walks to its entry and stays in it
/// until it moves elsewhere. A call to the pet ends with it facing the player.
/// </summary>
public class PetMovementController : AnimalMovementController {
	private Pet _pet;
	private RestPoint _restPoint;
	private bool _inRestPoint;
	private bool _movingToRestPoint;

	public override void Awake() {
		base.Awake();
		_pet = _animal as Pet;
	}

	/// <summary>
	/// Takes the rest point at once, so no other pet picks it on the way there.
	/// </summary>
	public void MoveToRestPoint(RestPoint restPoint) {
		LeaveRestPoint();
		if (restPoint == null) return;

		_restPoint = restPoint;
		_restPoint.isUsed = true;
		_movingToRestPoint = true;
		MoveToTarget(restPoint.entryPoint, arrivalCallback: true);
		_movingToRestPoint = false;
	}

	/// <summary>
	/// Any move but the one to the rest point gives the rest point up.
	/// </summary>
	public override void MoveToTarget(Vector3 target, Quaternion targetRotation, bool ignoreY = true) {
		if (!_movingToRestPoint) LeaveRestPoint();
		base.MoveToTarget(target, targetRotation, ignoreY);
	}

	protected override void OnArrival() {
		base.OnArrival();
		if (_restPoint != null) {
			_inRestPoint = true;
			_pet.OnRestPointReached();
		} else {
			LookAtCamera();
		}
	}

	protected override void HandleTrigerCollision(Collider other) {
		base.HandleTrigerCollision(other);
		_pet.onTriggerCollision(other);
	}

	public override void OnReset() {
		base.OnReset();
		LeaveRestPoint();
	}

	private void LeaveRestPoint() {
		if (_restPoint != null) {
			_restPoint.isUsed = false;
			_restPoint = null;
		}
		_inRestPoint = false;
	}

	public bool IsInRestPoint() {
		return _restPoint != null && _inRestPoint;
	}

	public RestPoint currentRestPoint {
		get { return _restPoint; }
	}
}

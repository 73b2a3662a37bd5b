using UnityEngine;

/// <summary>
/// Fetch play: the pet chases the thrown toy, picks it up in its mouth, carries it home while
/// playing and drops it when play ends.
/// </summary>
public class FetchPlayController : ToyController {
	/// <summary>
	/// Horizontal distance from the pet at which the toy can be picked up.
	/// </summary>
	private const float PICK_UP_DISTANCE = 0.8f;

	protected virtual void Update() {
		if (state != State.THROWN || _toyObject == null || !_animal.canPlay) return;

		Vector3 offset = _toyObject.transform.position - _animal.transform.position;
		offset.y = 0f;
		if (offset.magnitude <= PICK_UP_DISTANCE) {
			InsertIntoMouth();
		}
	}

	protected override void OnToyCollided(ToyComponent toy, Collision collision) {
		base.OnToyCollided(toy, collision);
		if (state == State.THROWN && collision.gameObject.layer == _animalsLayer && collision.gameObject.GetComponent<Animal>() == _animal) {
			InsertIntoMouth();
		}
	}

	/// <summary>
	/// The toy is held still in the mouth, and play starts.
	/// </summary>
	protected virtual void InsertIntoMouth() {
		Rigidbody rigidbody = _toyObject.GetComponent<Rigidbody>();
		if (rigidbody != null) rigidbody.isKinematic = true;
		_toyObject.transform.SetParent(_animal.mouth, false);
		_toyObject.transform.localPosition = Vector3.zero;
		SetState(State.PLAYING);
	}

	/// <summary>
	/// While the toy is in the mouth the pet carries it to the farm house.
	/// </summary>
	public override Vector3 GetDestinationPoint() {
		if (IsInMouth()) {
			return GameController.home.marker.transform.position;
		}
		return base.GetDestinationPoint();
	}

	protected override void OnStateChanged(State state) {
		base.OnStateChanged(state);
		if (state == State.ATTENTION || state == State.DROPPED) {
			DropFromMouth();
		}
	}

	public override void Destroy() {
		DropFromMouth();
		base.Destroy();
	}

	private void DropFromMouth() {
		if (!IsInMouth()) return;
		_toyObject.transform.SetParent(GameController.map.transform, true);
		Rigidbody rigidbody = _toyObject.GetComponent<Rigidbody>();
		if (rigidbody != null) rigidbody.isKinematic = false;
	}

	private bool IsInMouth() {
		return _toyObject != null && _toyObject.transform.parent == _animal.mouth;
	}
}

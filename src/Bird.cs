using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Birds are players that flies from one place to another in an air route. They might drop items while flying.
/// </summary>
public class Bird : WildAnimal {
	/// <summary>
	/// Birds fly along air routes, drop items on click and fly off on loud sounds.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		// Centralize model on mesh
		transform.Find("BirdWrapper/bird" ).transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Base OnEnable is not called. The delayed call lets movement get set up first.
	/// </summary>
	protected override void OnEnable( ) {
		// On enable will trigger fly off
		Invoke(FlyOffIfNeeded, 0.05f);
	}

	/// <summary>
	/// Flies off only when stopped, because a moving bird flies off again when it arrives.
	/// </summary>
	protected void FlyOffIfNeeded() {
		// Check if this bird is not moving to continue flying, otherwise when it reaches its target position 
		// it will fly off again
		if(movement != null && !movement.isMoving)
			((FlyingMovementController)movement).FlyOff();
	}

	public override float GetMovementInterval()	{
		return 0f;
	}

	public override float GetMovementSpeed() {
		// A bird carrying a bonus is slower, 1.2 against 2, so it is easier to click.
		return _bonusItem ? 1.2f : 2f;
	}

	public override int GetMovementRange() {
		// Integer Range excludes the max, so the result is 3 to 5.
		return Random.Range(3, 6);
	}

	public override void OnHearSound(Sound<Animal> sound) {
		// Resting birds flee any sound, and flying ones react only to booms and impacts.
		if(!movement.isMoving || sound is BoomSound || sound is RegularImpactSound) {
			(movement as FlyingMovementController).FlyOff();
		}
	}

	public override bool OnClick(PointerEventData eventData) {
		if(_bonusItem != null) {
			_bonusItem.Drop();
			_bonusItem = null;
		}
			
		SpeakSound();
		FlyOffIfNeeded();
        // Returns true, unlike AdBird, which returns false.
        return true;
	}

    protected override bool HasFlattenAnimation() {
        return false;
    }
}

/*
 * Wild animal moved through a FlyingMovementController. It moves slowly with no pause between
 * moves and doubles its speed while panicking. It flies off when it hears any sound while idle, or
 * a boom or impact sound at any time. Clicks and speech do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Butterflies fly from one place to another in an air route.
/// </summary>
public class Butterfly : WildAnimal {
	protected override void Awake() {
		base.Awake();
		// Centralize model on mesh
		transform.Find("ButterflyWrapper/Butterfly" ).transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Left empty, so the base OnEnable never runs for butterflies.
	/// </summary>
	protected override void OnEnable( ) {
		
	}

	public override bool OnClick(PointerEventData eventData) =>
		false;

	public override float GetMovementInterval() {
		return 0f;
	}

	public override float GetMovementSpeed() {
		return movement.inPanic ? 0.6f : 0.3f;
	}

	public override int GetMovementRange() {
		// The integer Random.Range excludes the upper bound, so this always returns 1.
		return Random.Range(1, 2);
	}

	public override void OnHearSound(Sound<Animal> sound) {
		if(!movement.isMoving || sound is BoomSound || sound is RegularImpactSound) {
			(movement as FlyingMovementController).FlyOff();
		}
	}

	public override void SpeakSound() {

	}

    protected override bool HasFlattenAnimation() {
        return false;
    }
}

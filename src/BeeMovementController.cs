/*
 * Adjusts the flying movement for a Bee. Its hover amplitude and animation speed depend on whether
 * it is carrying. Reaching a destination goes to the nectar source or the beehive based on that
 * same state. Its trigger handler is empty, so the animal tracking and panic response are not
 * used.
 */
using UnityEngine;

public class BeeMovementController : FlyingMovementController
{
    private Bee _bee;

    public override void Awake()
    {
        base.Awake();

        // The cast runs after base.Awake, and it fails if the animal is not a Bee.
        _bee = (Bee) _animal;
    }

    protected override float GetAmplitude()
    {
        // The hover amplitude is 0.6 while carrying and 0.1 otherwise.
        return _bee.IsCarrying() ? 0.6f : 0.1f;
    }

    protected override float GetFlyHeight()
    {
        return 1.5f;
    }

    public float GetAnimationSpeed()
    {
        return _bee.IsCarrying() ? 1.0f : 0.5f;
    }

    protected override void OnDestinationReached()
    {
        base.OnDestinationReached();

		// If is not carrying then it is the nectar source
		if (!_bee.IsCarrying()) {
            _bee.OnNectarSourceReached();
		} else { // Else is the beehive
            _bee.OnBeehiveReached();
		}
    }

    /// <summary>
    /// This empty override skips the base animal tracking and panic walking.
    /// </summary>
    protected override void OnTriggerEnter(Collider other) { }
}

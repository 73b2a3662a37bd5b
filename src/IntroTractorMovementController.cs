/*
 * Moves the intro tractor along waypoints at double the base speed. It ignores triggers,
 * collisions and collision checks, and at the route end stops both the engine and the movement.
 */
using Pathfinding;
using UnityEngine;

public class IntroTractorMovementController : WaypointMovementController {
	private TractorController _vehicle;

	public override void Awake() {
		// The tractor is fetched before base.Awake runs.
		_vehicle = GetComponent<TractorController>();
		base.Awake();
	}

	protected override void OnRouteDestinationReached() {
		base.OnRouteDestinationReached();
		_vehicle.StopEngine();
		StopMoving();
	}

	public override float GetMovementSpeed() {
		return base.GetMovementSpeed() * 2f;
	}

	protected override void OnTriggerEnter(Collider other) { }

	protected override void OnCollisionEnter(Collision collision) { }

	protected override bool ShouldCheckCollisions(Waypoint waypoint) {
		return false;
	}
}

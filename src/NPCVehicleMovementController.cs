/*
 * Waypoint controller for traffic cars. It moves at four times the base speed, and at the route
 * end it stops the engine and passes the car to trafficController.Dispose.
 */
using Pathfinding;
using UnityEngine;

public class NPCVehicleMovementController : WaypointMovementController {
	private NPCVehicle _vehicle;

	public override void Awake() {
		_vehicle = GetComponent<NPCVehicle>();
		base.Awake();
	}

	protected override void OnRouteDestinationReached() {
		base.OnRouteDestinationReached();
		_vehicle.StopEngine();
		GameController.trafficController.Dispose(_vehicle);
	}

	public override float GetMovementSpeed() {
		return base.GetMovementSpeed() * 4;
	}
}

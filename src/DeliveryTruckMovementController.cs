/*
 * Moves the delivery truck along waypoints on a round trip: StartDelivery sends it from the
 * parking slot to a customer road, arriving there turns it back toward the parking slot, and the
 * next arrival stops the engine.
 */
using UnityEngine;
using UnityEngine.AI;

public class DeliveryTruckMovementController : WaypointMovementController {

    DeliveryTruck _deliveryTruck;

    private Road _currentDestination;

    public float speedMultiplier = 1f;

    public DeliveryTruckMovementController() : base() {}

    public override void Awake() {
        base.Awake();
        // The truck stays parked and under manual control until a delivery call starts a path.
        SetIsMoving(false);
        SetAutoLocation(false);

        _deliveryTruck = GetComponent<DeliveryTruck>();
    }

    public void StartDelivery(Road destination) {
        ParkingSlot start = GameController.parking.deliveryTruckSlot;
        _currentDestination = destination;
        FollowPath(start.outgoing, _currentDestination.incoming.destinationFlags);
    }

    public void ContinueDelivery(Road road, Waypoint waypoint, Waypoint.Destination destination) {
        _currentDestination = road;
        FollowPath(waypoint, destination);
    }

    public override float GetMovementSpeed() {
        // Four times the base speed, then scaled; a base of 2 with multiplier 1.5 gives 12.
        return base.GetMovementSpeed() * 4 * speedMultiplier;
    }

    protected override void OnRouteDestinationReached() {
        base.OnRouteDestinationReached();

        //переезд до дороги клиента
        if (_deliveryTruck.isComingBack == false && _currentDestination != null) {
            // The return leg is taken only while the truck is not yet coming back and has a
            // destination.
            _deliveryTruck.OnComingBack();
            FollowPath(_currentDestination.outgoing, GameController.parking.deliveryTruckSlot.incoming.destinationFlags);
        } else {
            //вернулся на базу
            _deliveryTruck.StopEngine();
        }
    }

    /// <summary>
    /// Left empty, so trigger contacts run none of the base class's trigger handling.
    /// </summary>
    protected override void OnTriggerEnter(Collider other) {}
}

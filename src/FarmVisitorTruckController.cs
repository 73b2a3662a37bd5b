/*
 * Drives a visitor's vehicle along waypoint paths. Arrive sends it from its category's road to a
 * parking slot, and Leave sends it out toward the visitor's residence. On a rush it starts near
 * the visible area instead of at the road start. Reaching the end of a route hands control back to
 * the FarmVisitor.
 */
using UnityEngine;

public class FarmVisitorTruckController : WaypointMovementController
{
	private FarmVisitor _visitor;
	
	public override void Awake()
	{
		base.Awake();
		SetAutoLocation(false);
		_visitor = GetComponent<FarmVisitor>();
	}

	public override float GetMovementSpeed()
	{
		return base.GetMovementSpeed() * 4;
	}

	public void Arrive(ParkingSlot parkingSlot, bool rush = false)
	{
		Road road = GameController.map.GetRoad(_visitor.categoryName);
		Waypoint start = road.outgoing;
		if (rush)
		{
			// The rush start is the last waypoint still outside the camera view. If the road's
			// first waypoint is already visible, the route simply starts there.
			start = FindWaypointClosestToCamera(road.outgoing, parkingSlot.incoming.destinationFlags);
		}
		FollowPath(start, parkingSlot.incoming.destinationFlags);
	}
		
	private Waypoint FindWaypointClosestToCamera(Waypoint start, Waypoint.Destination dest)
	{		
		Waypoint prev = start;
		Waypoint closest = prev;
		while (IsOutOfCamera(prev))
		{
			closest = prev;
			prev = prev.Next(dest);
			if (prev == null)
			{
				break;
			}
		}
		return closest;
	}

	private bool IsOutOfCamera(Waypoint waypoint)
	{
		return Utils.IsOutOfCamera(waypoint.transform.position);
	}
	
	public void Leave(ParkingSlot parkingSlot)
	{
		FollowPath(parkingSlot.outgoing, _visitor.residenceMask);
	}

	protected override void OnRouteDestinationReached()
	{
		_visitor.OnJourneyEnd();
	}

	protected override void OnTriggerEnter(Collider other)
	{
		
	}
}

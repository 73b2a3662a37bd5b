using System;
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
public class Waypoint : MonoBehaviour 
{
	[FlagsAttribute]
	public enum Destination {
         Farm					= 1<<0,
         FarmDeliveryTruck 		= 1<<1,
         FarmVisitor1			= 1<<2,
         FarmVisitor2			= 1<<3,
         FarmVisitor3			= 1<<4,
         City 					= 1<<5,
         PetPatron				= 1<<6,
         Major					= 1<<7,
         Businessman			= 1<<8,
         Farmer					= 1<<9,
         Hipster				= 1<<10,
         Cinema					= 1<<11,
         Casino					= 1<<12,
         CitySouth				= 1<<13, // not private
         WestSouth				= 1<<14, // not private
         South					= 1<<15, // not private
         East					= 1<<16, // not private
		 OrdersSchool			= 1<<17,
		 OrdersGroceriesShop	= 1<<18,
		 OrdersFactory			= 1<<19,
		 OrdersRestaurant		= 1<<20,
		 OrdersHotel			= 1<<21,
		 OrdersCandyShop		= 1<<22, 
         PromoGuyStand			= 1<<23,
         PromoGuy				= 1<<24,
         FishHarbor				= 1<<25,
         NONE					= 0,
         END					= NONE,
         DISPOSE				= NONE,
         FIELD					= NONE
    }

    [FlagsAttribute]
	public enum Flag {
		Entry					= 1<<0,
		InheritRotation			= 1<<1,
		DoNotApproachIfLocked	= 1<<2,
		PassOne					= 1<<3,
		// can be used for crossings where TrafficController needs 
		// to know to ignore collision checks
		Parking					= 1<<4
	}

	// private destinations are NOT reachable through the main roads system - they
	// are a kind of 'secret paths', overpasses and underpasses between two blocks 
	// which shall be used only by the specific vehicles. This is to solve the problem where
	// the fire truck for example either takes the main roads or shortcuts through a small alley
	// we want to take one of these paths only when special conditions occur.
	private static readonly Destination _privateMask = Destination.FarmDeliveryTruck |
		Destination.FarmVisitor1 | Destination.FarmVisitor2 | Destination.FarmVisitor3 |
		Destination.PetPatron | Destination.Major | Destination.Businessman | Destination.Farmer | Destination.Hipster |
		Destination.Cinema | Destination.Casino | Destination.OrdersSchool | Destination.OrdersGroceriesShop |
		Destination.OrdersFactory | Destination.OrdersRestaurant | Destination.OrdersHotel |
		Destination.OrdersCandyShop | Destination.PromoGuyStand | Destination.PromoGuy | Destination.FishHarbor;

	public enum Interpolator { None, Accelerate, Decelerate, AccelerateDecelerate }

	public event Action<Waypoint, bool> triggerCallback;
	
	public Color debugColor = Color.black;
    public float speedModifier = 1.0f;
	public Waypoint[] triggerTargets;
	public Waypoint[] next;
	[EnumFlag("Destinations")]
	public Destination destinationFlags;
	public Interpolator interpolator;
	[EnumFlag("General Flags")]
	public Flag generalFlags;

	// this needs to be an integer since there can be multiple
	// game objects triggering this particular waypoint
	private int _triggerSemaphore;
	private int _queueCounter;
	
	public void OnApproaching(Action<Waypoint, int> ticketsCallback) {
		DispatchTrigger(true, ticketsCallback);
    }
	
    public void OnLeft(Action<Waypoint, int> ticketsCallback) {
		DispatchTrigger(false, ticketsCallback);
    }
    
    private void DispatchTrigger(bool isOn, Action<Waypoint, int> ticketsCallback) {
    	if(triggerTargets != null) {
    		foreach(Waypoint triggerTarget in triggerTargets) {
    			int ticket = triggerTarget.OnTrigger(isOn);
    			if(ticketsCallback != null) ticketsCallback(triggerTarget, ticket);
		    }
		}

    	// fire a 'self trigger' so car can check if it is blocked by finishing the trigger wp
    	if(passOne) {
    		int ticket = OnTrigger(isOn);
    		if(ticketsCallback != null) ticketsCallback(this, ticket);
    	}
    }

    // returns a ticket used to check whether this waypoint
    // can be approached at the current moment
    public int OnTrigger(bool isOn) {
    	// Any trigger change resets the queue, so the queued positions are laid out again from the
    	// waypoint itself.
    	_queueCounter = 0;

    	if(isOn) {
    		_triggerSemaphore ++;
    		if(IsTriggeredOn() && triggerCallback != null) triggerCallback(this, isOn);
    	} else if(_triggerSemaphore > 0) {
    		_triggerSemaphore --;
    		if(IsTriggeredOff() && triggerCallback != null) triggerCallback(this, isOn);
    	}

    	// The returned count serves as the caller's ticket; a pass-one waypoint stays open only to
    	// the holder whose ticket equals the current count.
    	return _triggerSemaphore;
    }

    // triggered if the trigger semaphore goes from 0 to 1
    private bool IsTriggeredOn() {
    	return _triggerSemaphore == 1;
    }

	// triggered if the trigger semaphore goes back to 0
    private bool IsTriggeredOff() {
    	return _triggerSemaphore == 0;
    }
	
	public Waypoint Next(Destination destination = 0) {
		if(isEnd) return null;
		// Keeps public successors and those that fully match the destination, then chooses the one
		// with the fewest differing flag bits. An exact match scores -1, so it always wins.
		if(destination != 0) return next.Where(w => w.hasNonPrivateDestination || w.MatchesDestination(destination)).MinT(w => !w.MatchesDestination(destination) ? w.GetUnmatchedDestinations(destination) : -1);
		// With no destination, only successors free of private flags are chosen, at random, so
		// ordinary traffic never enters private paths.
		return next.Where(w => (w.destinationFlags & _privateMask) == 0).ToList().Random();
	}

	public Vector3 GetPosition() {
		if(isLocked) {
			Vector3 position = transform.position;
			Vector3 direction = transform.forward * 4;
			// While locked, each call hands out a spot 4 units further back along -forward, so the
			// first caller gets the waypoint itself, then 4, 8 and so on; it post-increments on
			// every call.
			return position - direction * _queueCounter ++;
		} else {
			return transform.position;
		}
	}

	public bool IsLocked(int ticket) {
		return passOne ? _triggerSemaphore != ticket : isLocked;
	}

	public bool isLocked { 
		get { return _triggerSemaphore > 0; } 
	}

	public bool isEntry {
		get { return (generalFlags & Flag.Entry) != 0; }
	}

	public bool CanApproach(int ticket) {
		if(passOne) return canApproach || ticket == _triggerSemaphore;
		return canApproach;
	}

	public bool canApproach {
		// A locked waypoint blocks approach only when DoNotApproachIfLocked is set.
		get { return !isLocked || (generalFlags & Flag.DoNotApproachIfLocked) == 0; }
	}
	
	public bool isEnd {
		get { return next == null || next.Length == 0;  }
	}
	
	public bool isPrivate {
		get { return (destinationFlags & _privateMask) != 0; }
	}
	
	public bool isParking {
		get { return (generalFlags & Flag.Parking) != 0; }
	}

	public bool passOne {
		get { return (generalFlags & Flag.PassOne) != 0; }
	}

	public bool inheritRotation {
		get { return (generalFlags & Flag.InheritRotation) != 0; }
	}

	public bool hasNonPrivateDestination {
		get { return !isPrivate && destinationFlags != 0; }
	}

	public bool shouldCheckCollisions {
		get { return !isParking && !passOne; }
	}

	public bool MatchesDestination(Destination destination) {
		// Every requested bit must be present; for example, a Farm-only waypoint does not match
		// Farm|City.
		return (destinationFlags & destination) == destination;
	}

	public int GetUnmatchedDestinations(Destination destination) {
		// XOR counts the bits present on only one side, so both missing and extra flags add to the
		// mismatch.
		int flags = (int)(destinationFlags ^ destination);
		return flags.GetBitCount();
	}

	public Waypoint end {
		get {
			Waypoint cur = this;
			while(cur.next.Length > 0) cur = cur.next[0];
			return cur;
		}
	}

 	void OnDrawGizmos() {
		Gizmos.color = Color.blue;
		Gizmos.DrawCube(transform.position, Vector3.one * 0.1f);

		if(next != null) {
			Gizmos.color = debugColor;
			for(int i = 0; i < next.Length; i ++) {
				if(next[i]) Gizmos.DrawLine(transform.position + Vector3.up * 0.2f, next[i].transform.position + Vector3.up * 0.2f);
			}
		}
		
		if(triggerTargets != null) {
			Gizmos.color = Color.red;
			for(int i = 0; i < triggerTargets.Length; i ++) {
				if(triggerTargets[i]) {
					Gizmos.DrawLine(triggerTargets[i].transform.position + Vector3.left + Vector3.forward + Vector3.up * 0.2f, triggerTargets[i].transform.position + Vector3.right + Vector3.back + Vector3.up * 0.2f);
					Gizmos.DrawLine(triggerTargets[i].transform.position + Vector3.right + Vector3.forward + Vector3.up * 0.2f, triggerTargets[i].transform.position + Vector3.left + Vector3.back + Vector3.up * 0.2f);
				}
			}
		}

		if(_triggerSemaphore > 0) {
			Gizmos.color = Color.blue;
			Gizmos.DrawLine(transform.position + Vector3.left + Vector3.forward + Vector3.up * 0.25f, transform.position + Vector3.right + Vector3.back + Vector3.up * 0.25f);
			Gizmos.DrawLine(transform.position + Vector3.right + Vector3.forward + Vector3.up * 0.25f, transform.position + Vector3.left + Vector3.back + Vector3.up * 0.25f);
		}

		if(passOne) {
			Gizmos.color = Color.magenta;
			Gizmos.DrawLine(transform.position + Vector3.left + Vector3.forward + Vector3.up * 0.2f, transform.position + Vector3.right + Vector3.back + Vector3.up * 0.2f);
			Gizmos.DrawLine(transform.position + Vector3.right + Vector3.forward + Vector3.up * 0.2f, transform.position + Vector3.left + Vector3.back + Vector3.up * 0.2f);
		}
	}
}

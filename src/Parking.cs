/*
 * Manages the parking slots that are its children and gives visitor vehicles slots by visitor
 * name. StartVisit takes the slot already named for the category, or else the first free one,
 * places the vehicle there and makes it arrive. EndVisit makes the vehicle leave and frees the
 * slot. Slots are saved and loaded in child order, so that order must stay stable between saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Parking : LazyMonoBehaviour, SerializableObject
{
	protected List<ParkingSlot> _parkingSlots = new List<ParkingSlot>();

	protected override int GetInitStepsCount()
	{
		return 1;
	}
	
	protected override IEnumerator Initialize()
	{
		GameSerializer.RegisterController(this, false);
		for (int i = 0; i < transform.childCount; i++)
		{
			_parkingSlots.Add(transform.GetChild(i).GetComponent<ParkingSlot>());
		}
		return base.Initialize();
	}
	
	public void StartVisit(FarmEvent farmEvent)
	{
		ParkingSlot slot = GetParkingSlot(farmEvent.categoryName);
		SpawnVisitor(farmEvent.categoryName, slot, visitor =>
		{
			visitor.Arrive(farmEvent, slot);
		});
	}
    
	public void EndVisit(FarmEvent farmEvent)
	{
		ParkingSlot slot = GetParkingSlot(farmEvent.categoryName);
		if (slot.visitor != null)
		{
			slot.visitor.Leave();
			slot.visitorName = null;
			slot.visitor = null;
		}
		else
		{
			Debug.LogWarningFormat("Attempt to end visit of {0} when visitor is null!", farmEvent.categoryName);
		}
	}

	private void SpawnVisitor(string visitorName, ParkingSlot slot, System.Action<FarmVisitor> callback)
	{
		// The slot's vehicle is reused only if the slot already carries this name and has a
		// vehicle. Otherwise the named person's vehicle is moved to the slot's outgoing waypoint.
		if (visitorName.Equals(slot.visitorName) && slot.visitor != null)
		{
			callback(slot.visitor);
		}
		else
		{
			slot.visitorName = visitorName;
			FarmVisitor visitor = GameController.instance.persons[slot.visitorName].vehicle;
			visitor.transform.position = slot.position;
			visitor.transform.rotation = Quaternion.identity;
			slot.visitor = visitor;
			
			if (callback != null)
			{
				callback(visitor);
			}
		}
	}
	
	public ParkingSlot GetParkingSlot(string visitorName)
	{
		// A name match wins even when the slot has no vehicle. After a load only visitorName is
		// restored, so the same visitor gets its saved slot back.
		ParkingSlot slot = _parkingSlots.Find(s => visitorName.Equals(s.visitorName));
		if (slot == null)
		{
			slot = GetFreeParkingSlot();
		}
		return slot;
	}

	public ParkingSlot GetParkingSlot(int number)
	{
		return _parkingSlots[number];
	}

	private ParkingSlot GetFreeParkingSlot()
	{
		foreach (ParkingSlot slot in _parkingSlots)
		{
			if (!slot.isOccuppied)
			{
				return slot;
			}
		}
		
		Debug.LogError("There are no free parking slots!");
		return null;
	}
	
	public void Clear()
	{
		foreach (ParkingSlot slot in _parkingSlots)
		{
			if (slot.visitor != null)
			{
				slot.visitor = null;
				slot.visitorName = null;
			}
		}
	}

	protected override void OnResetState()
	{
		base.OnResetState();
		Clear();
	}

	public void WriteState(ES2Writer writer)
	{
		_parkingSlots.ForEach(slot => slot.WriteState(writer));
	}

	public void ReadState(StateReader reader)
	{
		_parkingSlots.ForEach(slot => slot.ReadState(reader));
	}

	public int GetVisitorIndex(string visitorName)
	{
		int index = _parkingSlots.FindIndex(slot => slot.visitorName == visitorName);
		// An unknown name maps to the last slot's index.
		return (index >= 0) ? index : _parkingSlots.Count - 1;
	}
	
}

/*
 * Makes a building whose finished model is a drivable MapVehicle. Until it is repaired, the model
 * is held kinematic at the origin and map space stays reserved. When repair finishes, the subclass
 * sets up the vehicle and the model moves to the saved position. Reserved space is then freed and
 * navigation is refreshed over enlarged bounds. Only a repaired building saves and loads position,
 * yaw and vehicle state.
 */
using UnityEngine;
using System;

public abstract class VehicleBuilding : Building {
	private Vector3 _vehiclePosition;

	protected MapVehicle _vehicle;

	public override bool interactable { 
		get { return base.interactable; } 
		set { 
			base.interactable = value;
			// Keeps the vehicle's clickability in step with the building's.
			if(_vehicle != null) _vehicle.interactable = value;
		}
	}

	protected override void OnCreateShadow() {
		// we have a completely different shadow method here
	}
	
	public override void UpdateReservedSpaceOnMap(bool updateGraph = true) {
		// A repaired vehicle reserves no map space; only navigation is refreshed.
		if(IsRepaired()) {
			if(updateGraph) UpdateNavigationGraph(GetBounds());
		} else {
			base.UpdateReservedSpaceOnMap(updateGraph);
		}
	}

	protected override void OnBuildingReadyToUse() {
		base.OnBuildingReadyToUse();

		// activate the physical collider since it wasn't possible while the body was building
		if(IsRepaired()) _model.GetComponent<Rigidbody>().isKinematic = false;
	}
	
	protected abstract void SetupVehicle(MapVehicle vehicle);

	protected override void OnModelChanged(GameObject model) {
		if(!IsRepaired()) {
			Rigidbody rigidbody = model.GetComponent<Rigidbody>();
			// Kinematic so physics cannot move the model while it is being built;
			// OnBuildingReadyToUse releases it once it is repaired.
			if(rigidbody != null) rigidbody.isKinematic = true;
			model.transform.localPosition = Vector3.zero;
		}
		base.OnModelChanged(model);
	}

	protected override void OnRepairFinished() {
		_vehicle = _model.GetComponent<MapVehicle>();
		SetupVehicle(_vehicle);

		_model.transform.localPosition = _vehiclePosition;

		if(GameController.playerManager == null || GameController.playerManager.IsCurrentPlayerMe()) {
			// animate particle effect only for mine players buildins
	        Events.Trigger(GameEvent.Type.REPAIR_BUILDING, this); 
	    }

        FreeSpaceOnMap();
		Bounds bounds = GetBounds();
		// Expand adds the size to the total size, so a 4x2x4 box becomes 8x4x8 and navigation is
		// refreshed around the vehicle too.
		bounds.Expand(bounds.size);
        UpdateNavigationGraph(bounds);
    }

    public override int GetConstructionTime() {
    	// Demo mode builds instantly.
    	if(GameController.demoMode) return 0;
    	return base.GetConstructionTime();
    }

	public override void ReadState(StateReader reader) {
        // The model is applied before the base state is read, so _model exists for the position
        // and rotation applied below.
        ApplyModel(Prefabs.GetBuildingLevel(this, currentLevel));

        base.ReadState(reader);

		float rotationY = 0;
		if(IsRepaired()) {
			_vehiclePosition = reader.Read<Vector3>();
			// A position saved below ground loads at ground level.
			_vehiclePosition.y = Mathf.Max(0, _vehiclePosition.y);
			rotationY = reader.Read<float>();
			_vehicle.ReadState(reader);
		} else {
			_vehiclePosition = Vector3.zero;
		}

		// Rotate adds to the model's current yaw rather than setting it; an unrepaired model gets
		// 0.
		_model.transform.Rotate(0, rotationY, 0);
		_model.transform.localPosition = _vehiclePosition;

		InvalidateBounds();
    }

    public override void WriteState(ES2Writer writer) {
    	base.WriteState(writer);
    	if(IsRepaired()) {
			// Order must match ReadState: position, yaw, then vehicle state.
			writer.Write(_model.transform.localPosition);
			writer.Write(_model.transform.rotation.eulerAngles.y);
			_vehicle.WriteState(writer);
		}
	}

	public override bool IsMovable() {
		return false;
	}

	public override Type GetPanelType() {
		return null;
	}
}

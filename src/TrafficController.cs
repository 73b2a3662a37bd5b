/*
 * Keeps a capped set of NPC vehicles on the roads and clears out ones that stay stuck. Cycle
 * starts after 5 seconds and repeats every NPC_VEHICLES_CYCLE_TIME. Each run asks the pool for a
 * random prefab, sets it driving and adds it to _vehicles. Every 10 seconds CollisionResolver
 * stops idle vehicles that are off camera and returns them to the pool through Dispose.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TrafficController : LazyMonoBehaviour {	
	private static readonly string[] PREFABS = new string[] { "Prefabs/NPCVehicle", "Prefabs/NPCVehicle2", "Prefabs/NPCVehicle3" };
	private const int COLLISION_DISPOSE_TIMEOUT = 15;
	
	private List<NPCVehicle> _vehicles = new List<NPCVehicle>();
	private int _maxVehicles = Values.NPC_VEHICLES_MAX;

	protected override void OnGameInitialized() {
		base.OnGameInitialized();
		InvokeRepeating(Cycle, 5, Values.NPC_VEHICLES_CYCLE_TIME, 0);
		InvokeRepeating(CollisionResolver, 10, 10, 0);
	}

	private void Cycle() {
		// The cap is compared with vehicles already added; a vehicle is counted only once the pool
		// callback has run.
		if(_vehicles.Count >= _maxVehicles) return;
		ObjectPool.GetObjectAsync<GameObject>(Utils.Random(PREFABS), obj => {
			NPCVehicle npcVehicle = obj.GetComponent<NPCVehicle>();
			npcVehicle.Drive();
			_vehicles.Add(npcVehicle);
		});
	}

	private void CollisionResolver() {
		// Collected into a separate list first, because Dispose removes entries from _vehicles and
		// the list cannot change while it is enumerated.
		List<NPCVehicle> idlers = _vehicles.Where(v => !v.movement.isMoving && v.movement.timeSinceLastStop.TotalSeconds > COLLISION_DISPOSE_TIMEOUT && Utils.IsOutOfCamera(v.transform.position)).ToList();
		foreach(NPCVehicle idler in idlers) {
			idler.movement.StopMoving();
			Dispose(idler);
		}
	}

	public void Dispose(NPCVehicle vehicle) {
		_vehicles.Remove(vehicle);
		ObjectPool.Dispose(vehicle.gameObject);
	}
}

/*
 * Cat-side controller that binds to the parent Cat, lets the cat rest only in cat houses and
 * decides by chance whether the cat wants something.
 */
using System;
using UnityEngine;

public class CatController : PetController, SerializableObject {
	public const bool yay = true;
	public const bool meh = false;

	private System.Random _catLogic = new System.Random();

	public override void Awake() {
		// Assigned ahead of base.Awake, so the base setup runs with _pet already set.
		_pet = GetComponentInParent<Cat>();
		base.Awake();
	}

	protected override void OnTriggerEnter(Collider collider) {
		base.OnTriggerEnter(collider);
		if (collider.CompareTag("TeasePoint") && Utils.DEBUG_MODE) {
			Debug.Log("Purrrr, maybe I should break something? Meow.");
		}
	}

	public override bool DoesPetWantThat() {
		// A tired cat always agrees; otherwise Next(0, 3) yields 0, 1 or 2 and only 0 passes, a
		// one-in-three chance.
		if (_pet.state.energy < Pet.StateWarningLevel()) {
			return true;
		}
		if (_catLogic.Next(0, 3) % 3 == 0) {
			return true;
		}
		return false;
	}

	public void WriteState(ES2Writer writer) {
	}

	public void ReadState(StateReader reader) {
	}

	protected override bool CanRestThere(MapObject mo) {
		return mo is CatHouse;
	}
}

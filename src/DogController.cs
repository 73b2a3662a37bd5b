/*
 * Dog-side controller that, on touching another animal, decides whether to chase it, and if so
 * barks, plays its angry sound and runs toward where the animal stood.
 */
using System;
using UnityEngine;

public class DogController : PetController, SerializableObject {
	
	private System.Random _dogLogic = new System.Random();

	public override bool DoesPetWantThat() {
		// Next(0, 2) yields 0 or 1, so this is a fair coin.
		if (_dogLogic.Next(0, 2) % 2 == 0) {
			return true;
		}
		return false;
	}

	protected override void OnTriggerEnter(Collider collider) {
		// The enemy check runs before the base trigger handling. A collider without an Animal
		// component gives null, which fails both type tests in ShouldChaseEnemy, so nothing
		// happens.
		if (collider.CompareTag("Animal")) {
			OnEnemyEncountered(collider.gameObject.GetComponent<Animal>());
		}
		base.OnTriggerEnter(collider);
	}

	private void OnEnemyEncountered(Animal animal) {
		if (ShouldChaseEnemy(animal)) {
			new BarkingDogSound().Trigger(transform.position);
			_pet.AngrySound();
			_movement.RunTo(animal.transform.position);
		}
	}
	
	private bool ShouldChaseEnemy(Animal animal) {
		if (animal is Cat) {
			var cat = animal as Cat;
			// Cats are tested before DogEnemy even though Cat implements it, so a cat is chased
			// only when awake, unfocused, not playing and the coin says yes.
			return !cat.isSleeping && !cat.isFocused && !cat.playing && DoesPetWantThat();
		}
		return animal is DogEnemy;
	}

	public void ReadState(StateReader reader) {}

	public void WriteState(ES2Writer writer) {}

	protected override bool CanRestThere(MapObject mo) {
		return mo is DogHouse;
	}
}

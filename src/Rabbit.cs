/*
 * Rabbit that moves every 4 seconds at speed 0.6 over a range of 4, and ignores all sounds.
 */
using UnityEngine;

/// <summary>
/// A class for rabbits.
/// </summary>
public class Rabbit : WildAnimal {

	public override float GetMovementInterval()	{
		// The integer range excludes 5, so this always returns 4.
		return Random.Range(4,5);
	}

	public override float GetMovementSpeed() {
		return 0.6f;
	}

	public override int GetMovementRange() {
		return 4;
	}
		
	public override void OnHearSound(Sound<Animal> sound) {
	}
}

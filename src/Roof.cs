/*
 * Plays a roof hit sound when a collision carries enough energy.
 */
using UnityEngine;

public class Roof : MonoBehaviour {
	private void OnCollisionEnter(Collision collision) {
		if (Utils.Energy(collision) > Values.ROOF_HIT_SOUND_IMPACT_ENERGY) {
			SoundManager.instance.Play("roofHit");
		}
	}
}

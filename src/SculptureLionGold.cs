/*
 * Decoration that uses the larger square flat shadow instead of the default.
 */
using UnityEngine;

public class SculptureLionGold : Miscelanous {

	public SculptureLionGold() {
	}

	protected override string GetShadowPrefab() {
		return Prefabs.SHADOW_SQUARE_FLAT;
	}
}

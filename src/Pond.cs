/*
 * Decoration that uses a small rounded flat shadow instead of the default.
 */
using UnityEngine;

public class Pond : Miscelanous {

	public Pond() {
	}

	protected override string GetShadowPrefab() {
		return Prefabs.SHADOW_ROUNDED_FLAT_SMALL;
	}
}

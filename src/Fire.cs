/*
 * Decoration with a small rounded flat shadow that cannot be rotated.
 */
using UnityEngine;

public class Fire : Miscelanous {

	public Fire() {
	}

	protected override string GetShadowPrefab() {
		return Prefabs.SHADOW_ROUNDED_FLAT_SMALL;
	}

	public override bool CanRotate() {
		return false;
	}
}

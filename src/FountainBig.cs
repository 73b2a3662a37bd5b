/*
 * Decoration that uses a small rounded flat shadow and cannot be rotated.
 */
using UnityEngine;

public class FountainBig : Miscelanous {

	public FountainBig() {
	}

	protected override string GetShadowPrefab() {
		return Prefabs.SHADOW_ROUNDED_FLAT_SMALL;
	}

	public override bool CanRotate() {
		return false;
	}
}

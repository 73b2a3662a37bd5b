/*
 * Plant with a small rounded shadow that cannot be rotated and attracts birds.
 */
using UnityEngine;

public class PottedTree: Plant {

	public PottedTree() {
	}

	protected override string GetShadowPrefab() {
		return Prefabs.SHADOW_ROUNDED_SMALL;
	}

	public override bool CanRotate() {
		return false;
	}

	public override bool AttractsBirds() {
		return true;
	}
}

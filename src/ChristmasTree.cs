/*
 * Plant that uses a small rounded shadow and cannot be rotated.
 */
using UnityEngine;

public class ChristmasTree: Plant {

	public ChristmasTree() {
	}

	protected override string GetShadowPrefab() {
		return Prefabs.SHADOW_ROUNDED_SMALL;
	}

	public override bool CanRotate() {
		return false;
	}
}

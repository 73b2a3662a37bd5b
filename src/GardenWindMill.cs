/*
 * After base setup, moves the first child's first child to local x -0.5, keeping its y and z.
 */
using UnityEngine;

public class GardenWindMill : Miscelanous {

	public GardenWindMill() {
	}

	protected override void Awake() {
		base.Awake();
		Transform mesh0 = this.transform.GetChild(0).GetChild(0);
		Vector3 mesh0Pos = mesh0.localPosition;
		mesh0Pos.x = -0.5f;
		mesh0.localPosition = mesh0Pos;
	}
}

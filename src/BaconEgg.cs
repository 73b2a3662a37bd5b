/*
 * Barn product made on the Grill, with no other behaviour.
 */
using System;
using UnityEngine;

public class BaconEgg : BarnProduct, Producable {
	public override Type GetProductOrigin() {
		return typeof(Grill);
	}
}

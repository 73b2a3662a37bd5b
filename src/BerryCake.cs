/*
 * Barn product made in CakeOven, with no other behaviour.
 */
using System;
using UnityEngine;

public class BerryCake : BarnProduct, Producable {
	public override Type GetProductOrigin() {
		return typeof(CakeOven);
	}
}

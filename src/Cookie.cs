/*
 * Barn product baked in Bakery, with no other behaviour.
 */
using System;
using UnityEngine;

public class Cookie : BarnProduct, Producable {
	public override Type GetProductOrigin() {
		return typeof(Bakery);
	}
}

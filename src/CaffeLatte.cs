/*
 * Barn product made at CoffeeStand, with no other behaviour.
 */
using System;
using UnityEngine;

public class CaffeLatte : BarnProduct, Producable {
	public override Type GetProductOrigin() {
		return typeof(CoffeeStand);
	}
}

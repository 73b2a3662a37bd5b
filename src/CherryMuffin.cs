/*
 * Barn product baked in Bakery and counted as solid food.
 */
using System;
using UnityEngine;

public class CherryMuffin : BarnProduct, Producable, Food {
	public override Type GetProductOrigin() {
		return typeof(Bakery);
	}

	public bool IsDrink() {
		return false;
	}
}

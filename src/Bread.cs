/*
 * Barn product baked in Bakery and counted as solid food.
 */
using System;
using UnityEngine;

public class Bread : BarnProduct, Food, Producable {
	public override Type GetProductOrigin() {
		return typeof(Bakery);
	}

	public bool IsDrink() {
		return false;
	}
}

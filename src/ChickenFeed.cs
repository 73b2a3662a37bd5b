/*
 * Barn product from Windmill, used as animal feed, not a drink.
 */
using System;
using UnityEngine;

public class ChickenFeed : BarnProduct, Food, Producable, AnimalFeed {
	public override Type GetProductOrigin() {
		return typeof(Windmill);
	}

	public bool IsDrink() {
		return false;
	}
}

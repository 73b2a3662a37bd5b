/*
 * Barn product from Cow, counted as food, drink and pet consumable.
 */
using System;
using UnityEngine;

public class Milk : BarnProduct, AnimalProduct, Food, PetConsumable, Producable {
	public override Type GetProductOrigin() {
		return typeof(Cow);
	}

	public bool IsDrink() {
		return true;
	}
}

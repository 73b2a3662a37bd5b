/*
 * Barn product from Pig, counted as solid food and as pet consumable.
 */
using System;
using UnityEngine;

public class Bacon : BarnProduct, AnimalProduct, Food, PetConsumable, Producable {
    public override Type GetProductOrigin() {
		return typeof(Pig);
	}

	public bool IsDrink() {
		return false;
	}
}

/*
 * Animal product from Goat, kept as a barn product.
 */
using System;
using UnityEngine;

public class GoatMilk : BarnProduct, AnimalProduct, Producable {
	public override Type GetProductOrigin() {
		return typeof(Goat);
	}
}

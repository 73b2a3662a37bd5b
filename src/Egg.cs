/*
 * Animal product from Chicken, kept as a barn product.
 */
using System;
using UnityEngine;

public class Egg : BarnProduct, AnimalProduct, Producable {
	public override Type GetProductOrigin() {
		return typeof(Chicken);
	}
}

/*
 * Animal product from Bee, kept as a barn product.
 */
using System;
using UnityEngine;

public class Honey : BarnProduct, AnimalProduct, Producable {
	public override Type GetProductOrigin() {
		return typeof(Bee);
	}
}

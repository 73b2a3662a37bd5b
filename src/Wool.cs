/*
 * Animal product from Sheep, kept as a barn product.
 */
using System;
using UnityEngine;

public class Wool : BarnProduct, AnimalProduct, Producable {
	public override Type GetProductOrigin() {
		return typeof(Sheep);
	}
}

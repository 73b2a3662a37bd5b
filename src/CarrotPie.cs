/*
 * Barn product made in PieOven, with no other behaviour.
 */
using System;
using UnityEngine;

public class CarrotPie : BarnProduct, Producable {
	public override Type GetProductOrigin() {
		return typeof(PieOven);
	}
}

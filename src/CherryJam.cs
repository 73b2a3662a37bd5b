/*
 * Barn product from JuiceJamPress that supplies the cherry colour.
 */
using System;
using UnityEngine;

public class CherryJam : BarnProduct, Producable, JuiceJamProduct {
	public Color GetJuiceColor() {
		return Colors.JUICE_CHERRY;
	}

	public override Type GetProductOrigin() {
		return typeof(JuiceJamPress);
	}
}

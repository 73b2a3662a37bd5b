/*
 * Barn product from JuiceJamPress that supplies the apple juice colour.
 */
using System;
using UnityEngine;

public class AppleJuice : BarnProduct, Producable, JuiceJamProduct {
	public Color GetJuiceColor() {
		return Colors.JUICE_APPLE;
	}

	public override Type GetProductOrigin() {
		return typeof(JuiceJamPress);
	}
}

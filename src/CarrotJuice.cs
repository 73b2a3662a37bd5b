/*
 * Barn product from JuiceJamPress that supplies the carrot juice colour.
 */
using System;
using UnityEngine;

public class CarrotJuice : BarnProduct, Producable, JuiceJamProduct {
	public Color GetJuiceColor() {
		return Colors.JUICE_CARROT;
	}

	public override Type GetProductOrigin() {
		return typeof(JuiceJamPress);
	}
}

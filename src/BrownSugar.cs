/*
 * Barn product made in SugarMill, with no other behaviour.
 */
using System;
using UnityEngine;

public class BrownSugar : BarnProduct, Producable {
	public override Type GetProductOrigin() {
		return typeof(SugarMill);
	}
}

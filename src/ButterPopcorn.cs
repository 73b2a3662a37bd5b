/*
 * Barn product made on the Stove, with no other behaviour.
 */
using System;
using UnityEngine;

public class ButterPopcorn : BarnProduct, Producable {
	public override Type GetProductOrigin() {
		return typeof(Stove);
	}
}

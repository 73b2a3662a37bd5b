/*
 * Barn product made in IceCreamMaker, with no other behaviour.
 */
using System;
using UnityEngine;

public class ChocolateIceCream : BarnProduct, Producable {
	public override Type GetProductOrigin() {
		return typeof(IceCreamMaker);
	}
}

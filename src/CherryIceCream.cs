/*
 * Barn product made in IceCreamMaker, with no other behaviour.
 */
using System;
using UnityEngine;

public class CherryIceCream : BarnProduct, Producable {
	public override Type GetProductOrigin() {
		return typeof(IceCreamMaker);
	}
}

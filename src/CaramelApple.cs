/*
 * Barn product made in CandyMachine, with no other behaviour.
 */
using System;
using UnityEngine;

public class CaramelApple : BarnProduct, Producable {
	public override Type GetProductOrigin() {
		return typeof(CandyMachine);
	}
}

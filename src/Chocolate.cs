/*
 * Barn product made in CandyMachine, with no other behaviour.
 */
using System;
using UnityEngine;

public class Chocolate : BarnProduct, Producable {
	public override Type GetProductOrigin() {
		return typeof(CandyMachine);
	}
}

/*
 * Barn product made in Dairy, with no other behaviour.
 */
using System;
using UnityEngine;

public class Butter : BarnProduct, Producable {
	public override Type GetProductOrigin() {
		return typeof(Dairy);
	}
}

/*
 * Product whose GetAnimationTarget throws NotImplementedException when it is called.
 */
using System;
using UnityEngine;

public class Nectar : Product {
	public override Transform GetAnimationTarget() {
		throw new NotImplementedException();
	}
}

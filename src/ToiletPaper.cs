/*
 * A unique toy that the pet pushes around during play.
 */
using UnityEngine;
using System;

public class ToiletPaper : Toy, CollectibleUnique {
    public override Type GetControllerType() { return typeof(PushingToyController); }
}

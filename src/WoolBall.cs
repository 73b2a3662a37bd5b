/*
 * A rare cat toy that the pet plays with by pushing it.
 */
using UnityEngine;
using System;

class WoolBall : CatToy, CollectibleRare {
    public override Type GetControllerType() { return typeof(PushingToyController); }
}

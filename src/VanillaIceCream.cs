/*
 * Barn product that reports IceCreamMaker as its product origin type.
 */
using System;
using UnityEngine;

public class VanillaIceCream : BarnProduct, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(IceCreamMaker);
    }
}

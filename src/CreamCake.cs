/*
 * Barn product that reports CakeOven as its product origin type.
 */
using System;
using UnityEngine;

public class CreamCake : BarnProduct, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(CakeOven);
    }
}

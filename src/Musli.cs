/*
 * Barn product that reports Bakery as its product origin type.
 */
using System;
using UnityEngine;

public class Musli : BarnProduct, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(Bakery);
    }
}

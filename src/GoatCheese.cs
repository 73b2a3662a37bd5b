/*
 * Barn product that reports Dairy as its product origin type.
 */
using System;
using UnityEngine;

public class GoatCheese : BarnProduct, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(Dairy);
    }
}

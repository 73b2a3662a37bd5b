/*
 * Barn product that reports PieOven as its product origin type.
 */
using System;
using UnityEngine;

public class FishPie : BarnProduct, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(PieOven);
    }
}

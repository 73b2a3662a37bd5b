/*
 * Barn product that reports Grill as its product origin type.
 */
using System;
using UnityEngine;

public class GrilledFish : BarnProduct, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(Grill);
    }
}

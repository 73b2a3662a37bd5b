/*
 * Barn product that reports Stove as its product origin type.
 */
using System;
using UnityEngine;

public class TomatoSoup : BarnProduct, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(Stove);
    }
}

/*
 * Barn product that reports SugarMill as its product origin type.
 */
using System;
using UnityEngine;

public class WhiteSugar : BarnProduct, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(SugarMill);
    }
}

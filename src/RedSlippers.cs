/*
 * Barn product that reports SewingMachine as its product origin type.
 */
using System;
using UnityEngine;

public class RedSlippers : BarnProduct, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(SewingMachine);
    }
}

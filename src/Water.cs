/*
 * A barn product whose origin type is the Well.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Water : BarnProduct
{
    public Water() : base() { }

    public override Type GetProductOrigin()
    {
        return typeof(Well);
    }
}

/*
 * Barn product that reports Loom as its product origin type.
 */
using System;
using UnityEngine;

public class RedSweater : BarnProduct, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(Loom);
    }
}

/*
 * Barn product that reports Loom as its product origin type.
 */
using System;
using UnityEngine;

public class CottonFabric : BarnProduct, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(Loom);
    }
}

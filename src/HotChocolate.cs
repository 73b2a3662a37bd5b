/*
 * Barn product that reports CoffeeStand as its product origin type.
 */
using System;
using UnityEngine;

public class HotChocolate : BarnProduct, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(CoffeeStand);
    }
}

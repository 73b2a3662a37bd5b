/*
 * Fruit with RaspberryBush as its product origin, marked as food that isn't a drink.
 */
using System;
using UnityEngine;

public class Raspberry : Fruit, Food, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(RaspberryBush);
    }

    public bool IsDrink()
    {
        return false;
    }
}

/*
 * Fruit with AppleTree as its product origin, marked as food that isn't a drink.
 */
using System;
using UnityEngine;

public class Apple : Fruit, Food, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(AppleTree);
    }

    public bool IsDrink()
    {
        return false;
    }
}

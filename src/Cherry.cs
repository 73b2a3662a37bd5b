/*
 * Fruit with CherryTree as its product origin, marked as food that isn't a drink.
 */
using System;
using UnityEngine;

public class Cherry : Fruit, Food, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(CherryTree);
    }

    public bool IsDrink()
    {
        return false;
    }
}

/*
 * Fruit with BlackberryBush as its product origin, marked as food that isn't a drink.
 */
using System;
using UnityEngine;

public class Blackberry : Fruit, Food, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(BlackberryBush);
    }

    public bool IsDrink()
    {
        return false;
    }
}

/*
 * Barn product with Grill as its origin, marked as food and pet-consumable, and not a drink.
 */
using System;
using UnityEngine;

public class Hamburger : BarnProduct, Producable, Food, PetConsumable
{
    public override Type GetProductOrigin()
    {
        return typeof(Grill);
    }

    public bool IsDrink()
    {
        return false;
    }
}

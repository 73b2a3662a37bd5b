/*
 * Essential field product, marked as food, whose IsDrink returns false.
 */
using UnityEngine;

public class Carrot : FieldProduct, Food, EssentialProduct
{
    public bool IsDrink()
    {
        return false;
    }
}

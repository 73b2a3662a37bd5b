/*
 * A producible barn mine good whose unique factor is 0.7.
 */
using UnityEngine;

public class Iron : BarnProduct, Producable, MineGood
{
    public Iron() : base() { }

    public float GetUniqueFactor()
    {
        return 0.7f;
    }
}

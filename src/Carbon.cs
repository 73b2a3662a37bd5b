/*
 * A producible barn mine good whose unique factor is 1.0.
 */
using UnityEngine;

public class Carbon : BarnProduct, Producable, MineGood
{
    public Carbon() : base() { }

    public float GetUniqueFactor()
    {
        return 1.0f;
    }
}

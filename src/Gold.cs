/*
 * A producible barn mine good whose unique factor is 0.1.
 */
using UnityEngine;
using UnityEngine.UI;

public class Gold : BarnProduct, Producable, MineGood
{

    public Gold() : base() { }

    public float GetUniqueFactor()
    {
        return 0.1f;
    }
}

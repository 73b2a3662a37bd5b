/*
 * A producible barn mine good whose unique factor is 0.5.
 */
using UnityEngine;
using UnityEngine.UI;

public class Silver : BarnProduct, Producable, MineGood
{

    public Silver() : base() { }

    public float GetUniqueFactor()
    {
        return 0.5f;
    }
}

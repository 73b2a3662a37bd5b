/*
 * Juice and jam product whose origin is JuiceJamPress and whose juice color is the tomato color.
 */
using System;
using UnityEngine;

public class TomatoJuice : BarnProduct, Producable, JuiceJamProduct
{
    public Color GetJuiceColor()
    {
        return Colors.JUICE_TOMATO;
    }
    public override Type GetProductOrigin()
    {
        return typeof(JuiceJamPress);
    }
}

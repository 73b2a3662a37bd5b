/*
 * Juice and jam product whose origin is JuiceJamPress and whose juice color is the strawberry
 * color.
 */
using System;
using UnityEngine;

public class StrawberryJam : BarnProduct, Producable, JuiceJamProduct
{
    public Color GetJuiceColor()
    {
        return Colors.JUICE_STRAWBERRY;
    }
    public override Type GetProductOrigin()
    {
        return typeof(JuiceJamPress);
    }
}

/*
 * Juice and jam product whose origin is JuiceJamPress and whose juice color is the pumpkin color.
 */
using System;
using UnityEngine;

public class PumpkinJam : BarnProduct, Producable, JuiceJamProduct
{
    public Color GetJuiceColor()
    {
        return Colors.JUICE_PUMPKIN;
    }
    public override Type GetProductOrigin()
    {
        return typeof(JuiceJamPress);
    }
}

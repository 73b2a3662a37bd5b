/*
 * Barn product that reports CandyMachine as its product origin type.
 */
using System;
using UnityEngine;

public class Toffee : BarnProduct, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(CandyMachine);
    }
}

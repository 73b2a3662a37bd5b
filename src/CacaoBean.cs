/*
 * Fruit with CacaoTree as its product origin; not marked as food.
 */
using System;
using UnityEngine;

public class CacaoBean : Fruit, Producable
{
    public override Type GetProductOrigin()
    {
        return typeof(CacaoTree);
    }
}

/*
 * A Sound with a hearing radius fixed at construction; the layer mask and listener callback go
 * straight to the base.
 */
using UnityEngine;
using System;

public class GenericSound<T> : Sound<T>
{
    private float _range;

    public GenericSound(float range, LayerMask layerMask, Action<Sound<T>, T> callback)
        : base(layerMask, callback)
    {
        _range = range;
    }

    public override float GetRange()
    {
        return _range;
    }
}

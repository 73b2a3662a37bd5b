/*
 * Plant that uses a small rounded shadow, refuses rotation, and attracts birds, so clicking it
 * makes child flyers fly off.
 */
using UnityEngine;

public class ConiferBig : Plant
{
    public ConiferBig()
    {
    }

    protected override string GetShadowPrefab()
    {
        return Prefabs.SHADOW_ROUNDED_SMALL;
    }

    public override bool CanRotate()
    {
        return false;
    }

    public override bool AttractsBirds()
    {
        return true;
    }
}

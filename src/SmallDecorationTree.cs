/*
 * Plant with a small rounded flat shadow instead of the square default, which cannot be rotated.
 */
using UnityEngine;

public class SmallDecorationTree : Plant
{
    public SmallDecorationTree()
    {
    }

    protected override string GetShadowPrefab()
    {
        return Prefabs.SHADOW_ROUNDED_FLAT_SMALL;
    }

    public override bool CanRotate()
    {
        return false;
    }
}

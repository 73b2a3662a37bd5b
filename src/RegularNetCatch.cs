/*
 * Caught product that returns no Transform as its animation target.
 */
using UnityEngine;

public class RegularNetCatch : Product
{
    public RegularNetCatch() {}

    public override Transform GetAnimationTarget()
    {
        return null;
    }
}

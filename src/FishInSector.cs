/*
 * Product whose animation target is null, so it names no target transform.
 */
using UnityEngine;

public class FishInSector : Product
{
    public override Transform GetAnimationTarget()
    {
        return null;
    }
}

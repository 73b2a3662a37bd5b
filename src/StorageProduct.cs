/*
 * A product whose collect animation flies to the HUD capacity indicator.
 */
using UnityEngine;

public abstract class StorageProduct : Product
{

    protected StorageProduct(): base() { }

    public override Transform GetAnimationTarget()
    {
        return UIController.hud.capacityIndicator.transform;
    }
}

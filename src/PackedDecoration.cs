/*
 * A reward that puts one decoration of the stored type into decoration storage when collected.
 * Collection is always allowed and always succeeds, and the random quantity is fixed at one.
 */
using System;
using System.Linq;
using UnityEngine;

public class PackedDecoration : SpecialProduct
{
    public Type type;

    public PackedDecoration() { }

    public PackedDecoration(Type type)
    {
        this.type = type;
    }

    public override bool Collect(int amount)
    {
        // amount is ignored, so exactly one decoration is added per Collect call.
        Storage.decorationsStorage.AddProduct(type, 1);
        // Getting the first copy of a decoration that is still locked in the shop refreshes the
        // shop's counter.
        if (Storage.decorationsStorage.Count(type) == 1 && !Shop.GetProduct(type).unlocked)
        {
            Shop.UpdateCounter(null);
        }
        // If the type has an instance limit, one slot of it is released for each decoration
        // collected.
        if (InstancesLimitManager.HasLimit(type))
        {
            InstancesLimitManager.Release(type);
        }
        return true;
    }

    public override Transform GetAnimationTarget()
    {
        return UIController.hud.shopIndicator.collectPoint;
    }

    public override bool CanCollect(int amount)
    {
        return true;
    }
    public override int GetRandomQuantity()
    {
        return 1;
    }
}

/*
 * Product count whose successful Spend hands itself to the product bank to hold until Confirm is
 * called; the Type constructor builds the product with Activator.
 */
using UnityEngine;
using System;

public class ConfirmableProductCount : ProductCount
{
    public ConfirmableProductCount(Type t, int count) : this(Activator.CreateInstance(t) as Product, count)
    {
    }

    public ConfirmableProductCount(Product p, int count) : base(p, count)
    {
    }

    public override bool Spend()
    {
        var success = base.Spend();
        if (success)
        {
            GameController.productBank.KeepUntilConfirm(this);
        }
        return success;
    }

    public void Confirm()
    {
        GameController.productBank.Confirm(this);
    }
}

/*
 * Indicator that uses only the base bounce and particles; its collect point is the HUD shop
 * button's transform.
 */
using UnityEngine;

public class ShopIndicator : Indicator
{
    public Transform collectPoint
    {
        get { return UIController.hud.shopButton.transform; }
    }

    public override void Reset()
    {
    }

    protected override void AnimateIndicator(ProductCount pc)
    {
    }

    protected override void UpdateAnimation()
    {
    }
}

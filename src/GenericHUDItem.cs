/*
 * A special product that only animates a given sprite toward a given HUD transform. Collecting
 * always succeeds, spending always fails, and nothing is stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenericHUDItem : SpecialProduct
{

    private Transform _animationTarget;
    private Sprite _sprite;

    public GenericHUDItem(Transform animationTarget, Sprite sprite)
    {
        _animationTarget = animationTarget;
        _sprite = sprite;
    }

    public override bool  Spend(int amount)
    {
        return false;
    }

    public override bool Collect(int amount)
    {
        return true;
    }

    public override Transform GetAnimationTarget()
    {
        return _animationTarget;
    }

    public override void DisplaySprite(Image image)
    {
        // Any sprite that UIController placed on the image is removed first. The image is enabled
        // in case it was disabled, which ItemImage does on Awake.
        UIController.RemoveSprite(image);
        if (!image.enabled)
        {
            image.enabled = true;
        }
        image.sprite = _sprite;
    }

    public override int GetNumberOfSprites(int amount)
    {
        // Sprite count grows by one for every 5 units, capped at 3. For example, an amount of 0 to
        // 4 gives 1, 5 to 9 gives 2, and 10 or more gives 3.
        return Mathf.Min(amount / 5 + 1, 3);
    }

    public Transform animationTarget
    {
        get { return _animationTarget; }
        set { this._animationTarget = value; }
    }

}

/*
 * Shows each increment as a "!" badge on a badged button, which is found among the children when
 * none is assigned; reset hides the badges, and there is no per-frame animation.
 */
using UnityEngine;

public class BadgedButtonIndicator : Indicator
{
    [SerializeField] private BadgedButton _button;

    protected override void Awake()
    {
        base.Awake();

        if (_button == null)
        {
            _button = GetComponentInChildren<BadgedButton>();
        }
    }

    public override void Reset()
    {
        _button.HideBadges();
    }

    protected override void AnimateIndicator(ProductCount pc)
    {
        _button.badge = "!";
    }

    protected override void UpdateAnimation()
    {
    }
}

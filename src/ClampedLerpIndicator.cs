/*
 * Animates an integer display from its shown value toward a target that each product count raises,
 * capped at a maximum with any excess kept as residue. AnimateIndicator computes the target and
 * starts a decelerating ValueInterpolator. The interpolator feeds InterpolationCallback, which
 * passes rounded values to the subclass's SetValue, and its end callback calls StopAnimation.
 * Subclasses supply the starting value, the cap and how a value is shown.
 */
using UnityEngine;

public abstract class ClampedLerpIndicator : Indicator
{
    private ValueInterpolator _interpolator;
    private int _currentValue;
    private int _targetValue;
    private int _residue;
    [SerializeField] protected bool _disableClamp;
    private float _animationDuration = 1f;

    public int currentValue
    {
        get { return _currentValue; }
    }

    protected abstract int GetInitialValue();

    protected abstract int GetMaxValue();

    protected abstract void SetValue(int value);

    protected virtual float GetAnimationDuration()
    {
        return _animationDuration;
    }

    public void SetAnimationDuration(float duration)
    {
        _animationDuration = duration;
    }

    public int TakeResidue()
    {
        int r = _residue;
        _residue = 0;
        return r;
    }

    public void AddResidue(int value)
    {
        _residue += value;
    }

    protected override void AnimateIndicator(ProductCount pc)
    {
        int initialValue = GetInitialValue();
        int maxValue = GetMaxValue();
        // If the previous animation had not reached its target, the new count stacks on that
        // target rather than on the shown value, and stored residue is added back. Example: max
        // 100, shown 90, count 25 gives 115, so residue becomes 15 and the target becomes 100.
        int newTargetValue = CalculateTargetValue(initialValue, _targetValue, pc) + _residue;

        if (newTargetValue > maxValue && !_disableClamp)
        {
            _residue = System.Math.Max(0, newTargetValue - maxValue);
        }
        else
        {
            _residue = 0;
        }

        _targetValue = newTargetValue - _residue;

        _interpolator =
            new ValueInterpolator(new DecelerateInterpolator(2.5f), GetAnimationDuration());
        _interpolator.onTransformationEnd = StopAnimation;
        _interpolator.Transform(
            new ValueInterpolator.NumberInterpolation(initialValue, _targetValue,
                InterpolationCallback));
    }

    protected virtual int CalculateTargetValue(int currentValue, int currentTarget, ProductCount pc)
    {
        if (currentTarget != 0 && currentTarget != currentValue)
        {
            return currentTarget + pc.count;
        }

        return currentValue + pc.count;
    }

    protected override void UpdateAnimation()
    {
    }

    private void InterpolationCallback(float value)
    {
        // Negative interpolated values show as 0, and SetValue is called only when the rounded
        // value changes; an inactive object still records _currentValue.
        int v = Mathf.Max(0, Mathf.RoundToInt(value));
        if (v != _currentValue)
        {
            if (gameObject.activeSelf)
            {
                SetValue(v);
            }

            _currentValue = v;
        }
    }

    public override void StopAnimation()
    {
        bool a = animating;
        base.StopAnimation();

        if (a && _interpolator != null && _interpolator.isTransforming)
        {
            _interpolator.Stop();
        }

        // OnTargetValueAnimated fires only when a running animation stops exactly on a positive
        // target.
        if (a && _targetValue > 0 && _currentValue == _targetValue)
        {
            OnTargetValueAnimated();
        }
    }

    protected virtual void OnTargetValueAnimated()
    {
    }

    protected override void OnAnimationStart()
    {
        base.OnAnimationStart();
        ResetValues();
    }

    public override void Reset()
    {
        ResetValues();
    }

    private void ResetValues()
    {
        _currentValue = 0;
        _targetValue = 0;
    }
}

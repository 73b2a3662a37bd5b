/*
 * Drives a child ProgressBar through the clamped lerp animation. After LockForAnimation, external
 * SetProgress calls are ignored until an animation ends on its positive target or the object is
 * disabled, so animated progress is not overwritten.
 */
using UnityEngine;

public class ProgressBarIndicator : ClampedLerpIndicator
{
    private ProgressBar _progressBar;
    private bool _locked;

    public ProgressBar progressBar
    {
        get { return _progressBar; }
    }

    protected override void Awake()
    {
        base.Awake();
        _progressBar = GetComponentInChildren<ProgressBar>();
    }

    protected override int GetInitialValue()
    {
        return _progressBar.progressInt;
    }

    protected override int GetMaxValue()
    {
        return _progressBar.maxValue;
    }

    protected override void SetValue(int value)
    {
        // Animated values bypass the lock, unlike the public SetProgress.
        _progressBar.SetProgress(value);
    }

    public void SetProgress(float progress)
    {
        if (!_locked)
        {
            _progressBar.SetProgress(progress);
        }
    }

    public void LockForAnimation()
    {
        _locked = true;
    }

    protected override void OnTargetValueAnimated()
    {
        base.OnTargetValueAnimated();
        _locked = false;
    }

    private void OnDisable()
    {
        // Clears the lock so a disabled bar is not left ignoring updates.
        _locked = false;
    }

    protected override bool CanAnimate()
    {
        return gameObject.activeInHierarchy;
    }
}

using UnityEngine;

/// <summary>
/// The pulse half of the button animation: grows the button while the pulse graphic fades in,
/// then BackFromPulse shrinks it again and chains back here.
/// </summary>
public partial class ButtonTransitionAnimator
{
    void Pulse()
    {
        _currentTransition = new TransformInterpolator(transform, new DecelerateInterpolator(2.0f), 1.5f);
        if (_pulseGraphic != null)
        {
            _currentTransition.onTransformationStep = (float progress) =>
            {
                Utils.SetAlpha(_pulseGraphic, progress);
            };
        }
        _currentTransition.onTransformationEnd = BackFromPulse;
        _currentTransition.TransformScale(Vector3.one * 1.1f * _animationScale);
    }
}

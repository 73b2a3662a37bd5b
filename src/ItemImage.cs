/*
 * Drives one pooled reward icon through two chained tweens. StartAnimation shows the product's
 * sprite, converts the target into the icon's canvas space and eases the icon over 0.5 seconds to
 * the showcase point. When that tween ends, a collect tween flies the icon to the target, after
 * which the object deactivates and runs the caller's callback. Normal rewards bounce in scale late
 * in the first tween and then take a curved 1 second flight. Special rewards show a glow, grow to
 * 1.5 and take a 1.5 second flight with a scale pulse.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ItemImage : MonoBehaviour
{
    private Image _image;
    private GameObject _glow;

    private Vector3 _target;

    private TransformInterpolator _bounceInterpolator;
    private TransformInterpolator _currentInterpolator;

    private Action _callbackAnimation;

    void Awake()
    {
        _image = transform.Find("Image").GetComponent<Image>();
        // The image starts hidden; a product's DisplaySprite is expected to enable it again, as
        // GenericHUDItem's does.
        _image.enabled = false;
        _glow = transform.Find("Glow").gameObject;
    }

    void OnShowStep(float progress)
    {
        // The bounce starts once, at the first step past 60% progress. The collect methods clear
        // the field so the next reuse of the icon can bounce again.
        if (progress > 0.6f && _bounceInterpolator == null)
        {
            _bounceInterpolator = new TransformInterpolator(transform, new BounceInterpolator(), 0.3f);
            _bounceInterpolator.TransformScale(Vector3.one * 1.15f, 0);
        }
    }

    void AnimateCollectDefault()
    {
        _currentInterpolator = new TransformInterpolator(this.transform, new AccelerateInterpolator(4), 1f);
        _currentInterpolator.onTransformationEnd = FinishAnimation;
        _currentInterpolator.Transform(new CurvedPositionInterpolation(this.transform, _target));
        _bounceInterpolator = null;
    }

    void AnimateCollectSpecialShowcase()
    {
        _currentInterpolator = new TransformInterpolator(this.transform, new AccelerateInterpolator(4), 1.5f);
        _currentInterpolator.onTransformationEnd = FinishAnimation;
        _currentInterpolator.Transform(new CurvedPositionInterpolation(this.transform, _target), new BounceInterpolation(transform, Vector3.one * 0.5f));
        _bounceInterpolator = null;
    }

    void FinishAnimation()
    {
        _currentInterpolator.StopNull();
        // The object deactivates before the callback runs, and OnDisable resets its scale at that
        // point.
        gameObject.SetActive(false);
        _callbackAnimation();
    }

    void OnDisable()
    {
        // Scale is reset so that an icon taken again from the pool does not keep the 1.15 or 1.5
        // scale from its last run.
        this.transform.localScale = Vector3.one;
    }

    public void StartAnimation(Product product, Vector3 showcasePosition, Transform target, Action callbackAnimation, bool specialReward)
    {
        product.DisplaySprite(_image);

        Canvas canvasItem = GetComponentInParent<Canvas>().rootCanvas;
        Canvas canvasTarget = target.GetComponentInParent<Canvas>().rootCanvas;

        Vector3 canvasTargetPos = target.position;

        // A target under a different root canvas needs conversion. If the icon's canvas is an
        // overlay, the target is projected to the screen through the target canvas's camera;
        // otherwise UIController maps the target's position into the icon's canvas.
        if (canvasItem != canvasTarget)
        {
            if (canvasItem.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                canvasTargetPos = canvasTarget.worldCamera.WorldToScreenPoint(canvasTargetPos);
            }
            else
            {
                canvasTargetPos = UIController.ScreenToCanvasPoint(canvasTargetPos, canvasItem);
            }
        }

        // The target is stored in the local space of the icon's root canvas, matching the
        // local-position tweens only while the icon's parent is that canvas, as HUDItemAnimator
        // sets it up.
        _target = canvasItem.transform.InverseTransformPoint(canvasTargetPos);

        _callbackAnimation = callbackAnimation;
        _currentInterpolator = new TransformInterpolator(this.transform, new DecelerateInterpolator(2), 0.5f);

        var interpolations = new System.Collections.Generic.List<ValueInterpolator.Interpolation>();
        // The showcase point is taken as a world position and converted into the parent's local
        // space.
        interpolations.Add(new TransformInterpolator.LocalPositionInterpolation(this.transform, this.transform.parent.InverseTransformPoint(showcasePosition)));

        _glow.SetActive(specialReward);

        // Special rewards skip the late bounce step and instead grow to 1.5 during the first
        // tween.
        if (specialReward)
        {
            _currentInterpolator.onTransformationEnd = AnimateCollectSpecialShowcase;
            interpolations.Add(new TransformInterpolator.ScaleInterpolation(transform, Vector3.one * 1.5f));
        }
        else
        {
            _currentInterpolator.onTransformationEnd = AnimateCollectDefault;
            _currentInterpolator.onTransformationStep = OnShowStep;
        }

        _currentInterpolator.Transform(interpolations);
    }

    private class CurvedPositionInterpolation : TransformInterpolator.LocalPositionInterpolation
    {
        private Interpolator curver;

        public CurvedPositionInterpolation(Transform t, Vector3 end) : base(t, end)
        {
            curver = new DecelerateInterpolator();
        }

        /// <summary>
        /// x follows a separate decelerate curve while y and z move linearly, so the flight bends
        /// instead of following a straight line.
        /// </summary>
        public override void Interpolate(float factor)
        {
            Vector3 position = Vector3.Lerp(_startPosition, _targetPosition, factor);
            position.x = Mathf.Lerp(_startPosition.x, _targetPosition.x, curver.GetInterpolation(factor));
            _transform.localPosition = position;
        }
    }

    private class BounceInterpolation : TransformInterpolator.TransformInterpolation
    {
        private Vector3 _bounceScale;
        private Vector3 _startScale;

        public BounceInterpolation(Transform transform, Vector3 bounceScale) : base(transform)
        {
            _bounceScale = bounceScale;
            _startScale = transform.localScale;
        }

        public override void Interpolate(float factor)
        {
            // The curve is fed 1 - factor. sin(pi * x^3) is 0 at both ends and peaks at 1 when x^3
            // = 0.5 (x is about 0.79, factor about 0.21). So an icon at scale 1.5 swells early to
            // 2.0 and returns to 1.5 by the end.
            _transform.localScale = _startScale + GetInterpolation(1f - factor) * _bounceScale;
        }

        private float GetInterpolation(float input)
        {
            return Mathf.Sin(Mathf.PI * input * input * input);
        }
    }
}

/*
 * Gives a UI element press feedback by scaling its own transform through a TransformInterpolator.
 * Pointer down shrinks or grows it, pointer up plays a short overshoot that chains back to unit
 * scale, and leaving the element returns it to unit scale. Only one interpolator is kept in
 * _currentTransition, and each new transition first calls CancelTransition so the old end callback
 * cannot fire into it. An optional pulse state, switched by SetPulseEnabled, restarts when the
 * pointer leaves or the component is enabled, and is dropped while the linked Button is not
 * interactable. With bubblePointerEvents set, every pointer event is also passed up the parent
 * hierarchy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class ButtonTransitionAnimator : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler, IPointerClickHandler
{
    /// <summary>
    /// BounceDown presses to 0.8 and overshoots to 1.1 on release, while BounceUp uses 1.2 and 0.9;
    /// both are multiplied by _animationScale.
    /// </summary>
    public enum Animation
    {
        BounceDown,
        BounceUp
    }

    [SerializeField]
    private Animation _animation;
    [SerializeField]
    private Button _button;
    [SerializeField]
    private Graphic _pulseGraphic;
    [SerializeField]
    private float _animationScale = 1.0f;

    /// <summary>
    /// Awake forces this to true whenever a Button is found, so parents still receive the pointer
    /// events this component handles.
    /// </summary>
    public bool bubblePointerEvents = false;

    private TransformInterpolator _currentTransition;
    /// <summary>
    /// True from a pointer down that started a press until the next up or exit; it decides whether
    /// release bounces and whether exit undoes the press.
    /// </summary>
    private bool _pointerOnObject;
    private bool _pulsating = false;

    public Button button
    {
        get
        {
            return _button;
        }
    }

    void Awake()
    {
        if (_button == null)
        {
            _button = GetComponent<Button>();
        }

        if (_button != null)
        {
            bubblePointerEvents = true;
        }
    }

    void OnEnable()
    {
        CancelTransition();
        // An interrupted transition can leave the scale off unit, so it is reset before the pulse
        // restarts.
        transform.localScale = Vector3.one;
        TryRestartPulse();
    }

    void OnDisable()
    {
        // Passes false so the running transition is finished rather than stopped, after its end
        // callback has been cleared.
        CancelTransition(false);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A non-interactable button skips the press animation, but the event is still bubbled
        // below.
        if (canAnimate)
        {
            Press();
            OnPointerOnObject(true);
        }
        if (bubblePointerEvents)
        {
            // ExecuteHierarchy starts at the parent rather than this object, so this handler is
            // not entered again.
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.pointerDownHandler);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Only a press that started here is undone; an exit without one just clears the flag.
        if (_pointerOnObject)
        {
            CancelPress();
        }
        OnPointerOnObject(false);
        if (bubblePointerEvents)
        {
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.pointerExitHandler);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (bubblePointerEvents)
        {
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.pointerClickHandler);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (_pointerOnObject)
        {
            // Bounces only after a press that began here and was not already undone by an exit.
            Bounce();
        }
        OnPointerOnObject(false);
        if (bubblePointerEvents)
        {
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.pointerUpHandler);
        }
    }

    void OnPointerOnObject(bool onObject)
    {
        // The pulse restarts only when the flag goes from true to false, so repeated exits add
        // nothing.
        if (_pointerOnObject && !onObject)
        {
            TryRestartPulse();
        }
        _pointerOnObject = onObject;
    }

    public void SetPulseEnabled(bool enabled)
    {
        // Returning early on no change keeps repeated calls from restarting the pulse or
        // cancelling a press.
        if (_pulsating == enabled)
        {
            return;
        }
        _pulsating = enabled;

        if (_pulseGraphic != null)
        {
            _pulseGraphic.gameObject.SetActive(enabled);
        }

        if (enabled)
        {
            TryRestartPulse();
        }
        else
        {
            // Turning the pulse off returns the element to unit scale over 0.1 s, and
            // CancelTransition also sets the pulse graphic's alpha to zero.
            CancelPress();
        }
    }

    void TryRestartPulse()
    {
        if (_pulsating)
        {
            if (canAnimate)
            {
                CancelTransition();
                Pulse();
            }
            else
            {
                // The flag is cleared when the button can't animate, so the pulse does not return
                // on its own; SetPulseEnabled(true) must be called again.
                _pulsating = false;
            }
        }
    }

    void Press()
    {
        CancelTransition();
        _currentTransition = new TransformInterpolator(transform, new DecelerateInterpolator(2.0f), 0.2f);
        // With BounceDown and a scale of 1, the target is 0.8 over 0.2 s.
        float scale = ((_animation == Animation.BounceDown) ? 0.8f : 1.2f) * _animationScale;
        _currentTransition.TransformScale(Vector3.one * scale);
    }

    public void CancelPress()
    {
        CancelTransition();
        _currentTransition = new TransformInterpolator(transform, new DecelerateInterpolator(2.0f), 0.1f);
        _currentTransition.TransformScale(Vector3.one);

    }

    void Bounce()
    {
        CancelTransition();
        _currentTransition = new TransformInterpolator(transform, new DecelerateInterpolator(2.0f), 0.1f);
        // Chains into CancelPress so the overshoot settles back at unit scale.
        _currentTransition.onTransformationEnd = CancelPress;
        float scale = ((_animation == Animation.BounceDown) ? 1.1f : 0.9f) * _animationScale;
        _currentTransition.TransformScale(Vector3.one * scale);
    }

    void BackFromPulse()
    {
        // Returns to unit scale over 1.5 s while fading the pulse graphic from alpha 1 to 0, then
        // calls Pulse again; the loop runs until CancelTransition clears the end callback.
        _currentTransition = new TransformInterpolator(transform, new DecelerateInterpolator(2.0f), 1.5f);
        if (_pulseGraphic != null)
        {
            _currentTransition.onTransformationStep = (float progress) =>
            {
                Utils.SetAlpha(_pulseGraphic, 1.0f - progress);
            };
        }
        _currentTransition.onTransformationEnd = Pulse;
        _currentTransition.TransformScale(Vector3.one);
    }

    void CancelTransition(bool anotherKicksIn = true)
    {
        if (_currentTransition != null)
        {
            // Clearing the callback first keeps Stop or Finish from triggering the chained
            // CancelPress or Pulse.
            _currentTransition.onTransformationEnd = null;
            if (anotherKicksIn)
            {
                _currentTransition.Stop();
            }
            else
            {
                _currentTransition.Finish();
            }
        }
        if (_pulseGraphic != null)
        {
            Utils.SetAlpha(_pulseGraphic, 0.0f);
        }
    }

    public bool canAnimate
    {
        get
        {
            // A component with no Button always counts as able to animate.
            return (_button == null || _button.interactable);
        }
    }
}

/*
 * Turns Unity pointer events into click and long-click callbacks, with subclasses supplying
 * OnClick and optional hooks. OnPointerDown claims one pointer for all instances through the
 * static _currentPointerId. It schedules three timed steps (prepare haptics, start, check) and
 * subscribes to InputModule movement and end events. Moving past the touch slop tolerance or
 * ending input cancels the long click, while enough pressure or the check timer fires it. A click
 * counts only if no long click fired, the pointer stayed within tolerance and it is the tracked
 * pointer. When the subclass declines, the event bubbles to the parent.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class ClickableComponent : LazyMonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    public System.Action onClickDelegate;
    [SerializeField] private bool _interactable = true;

    /// <summary>
    /// Read once in Awake; _totalPointerDistance is compared to it as a straight-line distance from
    /// the press point, not as the accumulated path length.
    /// </summary>
    private float _tolerance;
    private float _totalPointerDistance;
    private Vector3 _downInput = Vector3.zero;
    private Vector3 _previousInput = Vector3.zero;

    public abstract bool OnClick(PointerEventData eventData);

    private static readonly float LONG_CLICK_TIME = 1f;
    private static readonly float LONG_CLICK_PREPARE_TIME = 0.1f;
    private static readonly float LONG_CLICK_START_TIME = 0.2f;
    private static readonly float LONG_CLICK_PRESSURE = 3f;

    /// <summary>
    /// Static, so only one pointer is tracked across every ClickableComponent at a time; -1 means
    /// none.
    /// </summary>
    protected static int _currentPointerId = -1;
    private static int _longClickPointerId = -1;

    private enum LongClickState
    {
        NONE,
        WAITING,
        STARTED,
        DETECTED,
    }
    /// <summary>
    /// Static and shared by every instance; OnPointerDown clears any leftover state before starting
    /// a new WAITING cycle.
    /// </summary>
    private static LongClickState _longClickState = LongClickState.NONE;

    protected ClickableComponent()
    {

    }

    public virtual bool interactable
    {
        get
        {
            return _interactable;
        }
        set
        {
            _interactable = value;
        }
    }

    protected override void Awake()
    {
        _tolerance = Utils.GetTouchSlopTolerance();
        base.Awake();
    }

    protected virtual void OnPointerInteraction()
    {
    }

    protected virtual void OnBeforeLongClick()
    {
    }

    public virtual bool OnLongClick(PointerEventData eventData)
    {
        return false;
    }

    protected virtual void OnCancelLongClick()
    {
    }

    public virtual bool IsInteractableInReadOnlyMode()
    {
        return false;
    }

	public void OnPointerUp(PointerEventData eventData)
	{
		OnPointerUp();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// The long click must not have fired for this press, the pointer must have stayed within
		// tolerance, and it must be the tracked pointer.
		if (_longClickState != LongClickState.DETECTED &&
            _totalPointerDistance < _tolerance &&
            eventData.pointerId == _currentPointerId)
        {
            // When not interactable or OnClick returns false, the click passes up the parent
            // hierarchy so an enclosing handler can take it.
            if (interactable && OnClick(eventData))
            {
                if (onClickDelegate != null)
                {
                    onClickDelegate();
                }
                if (ShouldPlayClickSound())
                {
                    SoundManager.instance.PlayClick();
                }
            }
            else if (transform.parent != null)
            {
                ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.pointerClickHandler);
            }
        }
	}

	public virtual void OnPointerDown(PointerEventData eventData)
    {
        // Non-interactable components forward the press to their ancestors and start no tracking.
        if (!interactable)
        {
            if(transform.parent != null)
            {
                ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.pointerDownHandler);
            }
            return;
        }
        // A pointer is already tracked by this or another instance, so this press is ignored.
        if (_currentPointerId >= 0)
        {
            return;
        }
        _currentPointerId = eventData.pointerId;
        _previousInput = _downInput = eventData.pressPosition;
        _totalPointerDistance = 0;
        if (_longClickState != LongClickState.NONE)
        {
            CancelLongPress();
        }
        OnPointerInteraction();
        _longClickState = LongClickState.WAITING;
        _longClickPointerId = _currentPointerId;
        // With the defaults, haptics are prepared at 0.1 s, the state becomes STARTED with
        // OnBeforeLongClick at 0.2 s, and the long click is checked at 1 s or at the subclass's
        // GetLongClickTime.
        Invoke(PrepareLongPress, LONG_CLICK_PREPARE_TIME);
        Invoke(StartLongPress, LONG_CLICK_START_TIME);
        Invoke(CheckLongPress, GetLongClickTime());
        RegisterInputListeners();
    }

	public bool IsTrackingEvent(PointerEventData eventData)
	{
		return eventData.pointerId == _currentPointerId;
	}

    #region Private methods

    private void RegisterInputListeners()
    {
        InputModule.onInputStart += OnInputStart;
        InputModule.onInput += OnInput;
        InputModule.onInputEnd += OnInputEnd;
    }

    private void UnregisterInputListeners()
    {
        InputModule.onInputStart -= OnInputStart;
        InputModule.onInput -= OnInput;
        InputModule.onInputEnd -= OnInputEnd;
    }

	private void OnInputStart(int pointerId)
	{
	}

    private void OnInput(int pointerId)
    {
        if (pointerId != _currentPointerId)
        {
            return;
        }

        // Setting DETECTED before CancelLongPress keeps OnCancelLongClick from firing, since that
        // only happens from STARTED. CancelLongPress then clears the timers, and CheckLongPress
        // fires the long click at once for pressure of 3 or more.
        if (pointerId == _longClickPointerId &&
            _longClickState == LongClickState.STARTED)
        {
            float pressure = InputModule.GetPressure(pointerId);
            if (pressure >= LONG_CLICK_PRESSURE)
            {
                _longClickState = LongClickState.DETECTED;
                CancelLongPress();
                CheckLongPress();
                return;
            }
        }

        // Do not check force-click distance,
        // as the Input.position stay still,
        // while finger get fatter, hence the
        // distance computed lead to errors.
        if (_totalPointerDistance < _tolerance)
        {
            // Once the tolerance is crossed this block stops running, so the distance stays at its
            // first value at or over tolerance and no click is accepted for this press.
            Vector3 currentPosition = InputModule.GetPosition(pointerId);
            _totalPointerDistance = Vector3.Distance(_downInput, currentPosition);
            if (_totalPointerDistance >= _tolerance)
            {
                // Fires once per press, at the first sample that crosses the tolerance.
                OnInputToleranceExceeded(pointerId);
            }
            _previousInput = currentPosition;
        }
    }

    protected virtual void OnInputToleranceExceeded(int pointerId)
    {
        // By default, moving too far cancels a pending long click for the pointer that started it.
        if (pointerId == _longClickPointerId)
        {
            CancelLongPress();
        }
    }

    private void PrepareLongPress()
    {
        HapticManager.PrepareHapticEngine();
    }

    private void StartLongPress()
    {
        _longClickState = LongClickState.STARTED;
        OnBeforeLongClick();
    }

    protected virtual void OnInputEnd(int pointerId, bool canceled)
    {
        if (_currentPointerId != pointerId)
        {
            return;
        }

        if (pointerId == _longClickPointerId)
        {
            CancelLongPress();
        }

        UnregisterInputListeners();
        // Clearing the id frees the shared slot, so the next press on any component can be
        // tracked.
        _currentPointerId = -1;
    }

    protected virtual void OnPointerUp()
    {
    }

    private void CancelLongPress()
    {
        // OnCancelLongClick is called only from STARTED, because in WAITING OnBeforeLongClick has
        // not run yet.
        if (_longClickState == LongClickState.STARTED)
        {
            OnCancelLongClick();
        }
        _longClickState = LongClickState.NONE;
        _longClickPointerId = -1;
        CancelInvoke(PrepareLongPress);
        CancelInvoke(StartLongPress);
        CancelInvoke(CheckLongPress);
    }

    private void CheckLongPress()
    {
        // The long click fires only if the pointer stayed within tolerance and is still held;
        // otherwise the long click is cancelled and the input listeners are removed.
        if (_totalPointerDistance < _tolerance && InputModule.GetInputPressed(_currentPointerId))
        {
            _longClickState = LongClickState.DETECTED;
            PointerEventData eventData = InputModule.instance.GetPointerData(_currentPointerId);
            if (OnLongClick(eventData))
            {
                // The light haptic plays only when the subclass handled the long click.
                HapticManager.TriggerImpactLight();
            }
        }
        else
        {
            OnCancelLongClick();
            UnregisterInputListeners();
        }
    }

    #endregion

    #region protected members

    protected virtual bool ShouldPlayClickSound()
    {
        return true;
    }

    protected virtual float GetLongClickTime()
    {
        return LONG_CLICK_TIME;
    }

    #endregion

    #region Getters/Setters

    public bool isDetectingLongClick
    {
        // True only while the tracked pointer is in the STARTED window, which by default runs from
        // 0.2 s until the check time.
        get { return _currentPointerId == _longClickPointerId && _longClickState == LongClickState.STARTED; }
    }

    public Vector2 trackedPosition
	{
		get
		{
            return InputModule.GetPosition(_currentPointerId);
		}
	}

	/// <summary>
	/// Get the currently tracked pointerId.
	/// </summary>
	/// <value>The tracked pointer identifier.</value>
	public int trackedPointerId
	{
        get { return _currentPointerId; }
	}

    #endregion
}

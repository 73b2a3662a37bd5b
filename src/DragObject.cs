/*
 * Lets a UI element be dragged out of its place, either by swipe or by long click. A pointer down
 * on the response area registers a swipe recognizer with TouchKit, and both paths call
 * OnDragStarted. OnDragStarted moves dragObject under the root canvas and subscribes to
 * InputModule. Each input then moves the object to the tracked pointer and asks onDragEvent
 * whether to continue. At the end, listeners set dropResult: CANCELLED animates the object back,
 * and any other result snaps it home at once.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class DragObject : ClickableComponent
{
    public enum DropResult
    {
        NONE = 0,
        CANCELLED = 1,
        DROPPED = 2,
    }

    public Action<DragObject> onEnabledStateChanged;
    public TKSwipeDirection dragDirection = TKSwipeDirection.Right;

    TKSwipeRecognizer _swipeRecognizer;

    public GameObject dragObject;

    [SerializeField]
    bool _dragOnLongClick;

    [SerializeField]
    RectTransform _dragResponseArea;

    [SerializeField]
    bool _keepAsFirstSibling = true;

    bool _dragging;
    int _dragPointerId;
    Vector3 _originalPosition;
    Transform _originalParent;

    public Action<DragObject> onDragStartEvent;
    public Func<DragObject, bool> onDragEvent;
    public Action<DragObject> onDragEndEvent;
    public Action<DragObject> onDownWhenDisabledEvent;

    bool _dragEnabled = true;

    public bool dragEnabled
    {
        get
        {
            return _dragEnabled;
        }
        // The setter notifies onEnabledStateChanged on every assignment, even when the value does
        // not change.
        set
        {
            _dragEnabled = value;
            if (onEnabledStateChanged != null)
            {
                onEnabledStateChanged(this);
            }
        }
    }

    public bool dragging
    {
        get
        {
            return _dragging;
        }
    }

    public DropResult dropResult
    {
        get;
        set;
    }

    protected override void Awake()
    {
        base.Awake();
        // The response area defaults to the dragged object's own rect. When neither is set,
        // IsOnDragObject always returns false.
        if (_dragResponseArea == null && dragObject != null)
        {
            _dragResponseArea = dragObject.transform as RectTransform;
        }
    }

    protected virtual void OnEnable()
    {
        dragEnabled = true;
        _swipeRecognizer = InitSwipeRecognizer();
    }

    TKSwipeRecognizer InitSwipeRecognizer()
    {
        TKSwipeRecognizer recognizer = new TKSwipeRecognizer(dragDirection, 0.2f, 1);
        recognizer.timeToSwipe = 0f;
        recognizer.gestureRecognizedEvent += (e) => OnDragStarted();
        recognizer.touchEndedEvent += TouchKit.removeGlobalGestureRecognizer;

        return recognizer;
    }

    public void OverrideSwipeRecognizer(TKSwipeRecognizer recognizer)
    {
        if (recognizer == null)
        {
            _swipeRecognizer = InitSwipeRecognizer();
            return;
        }

        recognizer.gestureRecognizedEvent += (e) => OnDragStarted();
        recognizer.touchEndedEvent += (e) => TouchKit.removeGlobalGestureRecognizer(e);
        _swipeRecognizer = recognizer;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);

        // The recognizer is registered only when the press lands inside the response area, and it
        // then tracks only that pointer.
        if (IsTrackingEvent(eventData) && IsOnDragObject(eventData.position))
        {
            _swipeRecognizer.pointerIdToTrack = eventData.pointerId;
            TouchKit.addGlobalGestureRecognizer(_swipeRecognizer);
        }
    }

    public override bool OnClick(PointerEventData eventData)
    {
        return false;
    }

    public override bool OnLongClick(PointerEventData eventData)
    {
        // A long click starts a drag only when _dragOnLongClick is set, no drag is running and the
        // press is on the response area. Otherwise the base behaviour handles it.
        if (!_dragging && _dragOnLongClick && IsOnDragObject(eventData.position))
        {
            OnDragStarted();
            return true;
        }

        return base.OnLongClick(eventData);
    }

    protected override float GetLongClickTime()
    {
        // Halving the base time makes drags start sooner; for example, a 1 s base long-click time
        // becomes 0.5 s.
        return base.GetLongClickTime() / 2f;
    }

    bool IsOnDragObject(Vector3 position)
    {
        if (dragObject != null && _dragResponseArea != null)
        {
            return Utils.GetScreenRect(_dragResponseArea).Contains(position);
        }

        return false;
    }

    protected virtual void OnDragStarted()
    {
        // dropResult is reset first so each drag starts undecided. The recognizer is removed on
        // both branches so it does not fire again during this press.
        dropResult = DropResult.NONE;
        TouchKit.removeGlobalGestureRecognizer(_swipeRecognizer);

        if (!dragEnabled)
        {
            if (onDownWhenDisabledEvent != null)
            {
                onDownWhenDisabledEvent(this);
            }
        }
        else if (dragObject != null)
        {
            _dragging = true;
            _dragPointerId = trackedPointerId;

            _originalPosition = dragObject.transform.localPosition;
            _originalParent = dragObject.transform.parent;
            if (onDragStartEvent != null)
            {
                onDragStartEvent(this);
            }

            // A start listener that calls StopDrag has already cleared _dragging. In that case the
            // object is not reparented and no input handlers are attached.
            if (_dragging)
            {
                dragObject.transform.SetParent(UIController.canvas.transform);
                InputModule.onInput += UpdateDrag;
                InputModule.onInputEnd += OnDragEnd;
                SoundManager.instance.Play("dragStart");
            }
        }
    }

    protected virtual void OnDragEnd(int pointerId, bool canceled)
    {
        if (pointerId != _dragPointerId)
        {
            return;
        }

        _dragging = false;

        // onDragEndEvent runs before dropResult is read, so that listener decides between the
        // animated return and the immediate snap.
        if (onDragEndEvent != null)
        {
            onDragEndEvent(this);
        }

        if (dropResult == DropResult.CANCELLED)
        {
            TransformInterpolator interpolator = new TransformInterpolator(
                dragObject.transform, new DecelerateInterpolator(1.5f), 0.3f);
            interpolator.onTransformationEnd = BackToParent;
            // The return target is computed in world space because the object is still parented to
            // the canvas while it animates back.
            var target = _originalParent.TransformPoint(_originalPosition);
            interpolator.Transform(target, 0f);
        }
        else
        {
            BackToParent();
        }

        InputModule.onInput -= UpdateDrag;
        InputModule.onInputEnd -= OnDragEnd;
    }

    void BackToParent()
    {
        dragObject.transform.SetParent(_originalParent);
        if (_keepAsFirstSibling)
        {
            dragObject.transform.SetAsFirstSibling();
        }

        dragObject.transform.localPosition = _originalPosition;
        dragObject.transform.localScale = Vector3.one;
    }

    void UpdateDrag(int pointerId)
    {
        dragObject.transform.position = trackedPosition;

        if (onDragEvent != null)
        {
            // A false result from onDragEvent ends the drag at once as not cancelled. With no
            // listener, the drag ends only on input end for the same pointer.
            _dragging = onDragEvent(this);
            if (!_dragging)
            {
                OnDragEnd(pointerId, false);
            }
        }
    }

    public void StopDrag()
    {
        OnDragEnd(_dragPointerId, false);
    }

    public virtual void Dispose()
    {
        // The callbacks are cleared after the object goes back to the pool, so a reused instance
        // does not call old listeners.
        ObjectPool.Dispose(gameObject);
        onEnabledStateChanged = null;
        onDragStartEvent = null;
        onDragEvent = null;
        onDragEndEvent = null;
        onDownWhenDisabledEvent = null;
    }

    public Vector3 dragPosition
    {
        get
        {
            return dragObject.transform.position;
        }
    }

    public Rect worldRect
    {
        get
        {
            return Utils.GetWorldRect(transform as RectTransform);
        }
    }
}

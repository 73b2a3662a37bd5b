/*
 * Shows a tutorial pointer icon that follows an anchor, either a UI RectTransform or a 3D object
 * whose world position is projected through the main camera, and can loop through a sequence of
 * target positions. Create takes an instance from the object pool, parents it under the UI canvas
 * and registers it in a shared static list. The pointer stays hidden until SetAnchorResolver gives
 * it an anchor; SetTargetResolver and SetAnchorChecker are optional. Each frame Update works out
 * visibility and either tracks the anchor or starts the next animation step, and clicks on the
 * pointer are passed on to whatever it points at.
 */
using Pathfinding;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TutorialPointer : ClickableComponent
{
    /// <summary>
    /// Shared registry of live pointers: Create adds to it, while Dismiss and OnDestroy remove from
    /// it. DismissAll and SetVisibility act on every entry.
    /// </summary>
    static List<TutorialPointer> current = new List<TutorialPointer>();

    Func<Transform> _anchorResolver;
    Transform _anchor;
    Func<Vector3[]> _targetResolver;
    /// <summary>
    /// Index of the next target in the resolver's array; 0 means the sequence restarts from the
    /// anchor.
    /// </summary>
    int _currentTarget;
    bool _isCanvasPointer;
    Func<bool> _anchorChecker;
    TransformInterpolator _interpolator;
    Image _icon;
    Canvas _canvas;
    int _3dLUILayer;
    Func<bool> showCheck;

    public TutorialPointer()
    {
        _anchorChecker = () => true;
        showCheck = () => true;
    }

    public override bool interactable {
        get { return base.interactable; }
        // Keeps raycasts on the icon in step with interactable, so a non-interactable pointer lets
        // clicks pass to whatever lies beneath it.
        set { base.interactable = value; _icon.raycastTarget = value; }
    }

    protected override void Awake()
    {
        base.Awake();
        _icon = GetComponent<Image>();
        _canvas = GetComponent<Canvas>();
        _3dLUILayer = LayerMask.NameToLayer("UI3D");
    }

    public static void Create(Action<TutorialPointer> callback,
        Func<bool> validityVerifier)
    {
        // The pointer is registered in current and handed to callback only inside the pool's
        // completion callback.
        ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_TUTORIAL_POINTER,
            pointer => {
                pointer.transform.SetParent(UIController.canvas.transform,
                    false);
                pointer.transform.localRotation = Quaternion.identity;

                var result = pointer.GetComponent<TutorialPointer>();
                current.Add(result);

                callback(result);
                },
            go => validityVerifier());
    }

    void OnEnable()
    {
        GetComponent<Animator>().Play("TapAnimation");
        // Clicks are caught only when interactable and no target sequence is set, matching
        // SetTargetResolver.
        _icon.raycastTarget = interactable && _interpolator == null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        current.Remove(this);
    }

    public void SetAnchorResolver(Func<Transform> resolver,
        Func<bool> showCheck = null)
    {
        // Resolved at once to choose between canvas and 3D handling and to set the first position;
        // it is resolved again in OnPointerEnabled whenever the icon reappears.
        _anchor = resolver();

        if(showCheck == null)
        {
            this.showCheck = CanShow;
        }
        else
        {
            this.showCheck = showCheck;
        }

        // Ensure the go is active; it may have been deactivated by dismiss
        gameObject.SetActive(true);

        _anchorResolver = resolver;
        _isCanvasPointer = _anchor is RectTransform;

        // Set up initial state
        gameObject.layer = 0;
        // Pooled instances are reused, so settings from an earlier 3DUI anchor are cleared here; a
        // sortingOrder of 0 turns overrideSorting off.
        _canvas.worldCamera = null;
        this.sortingLayer = 0;
        this.sortingOrder = 0;

        if(!_isCanvasPointer)
        {
            // 3D Objects: Need to display above the 3D UI canvas but below
            // other normal UI elements

            transform.SetAsFirstSibling();
        }
        else if(_anchor.gameObject.layer == _3dLUILayer)
        {
            // RectTransforms inside of 3DUI: Treat them specially
            var parent = _anchor.GetComponentInParent<Canvas>().rootCanvas;
            // The pointer is moved under the anchor's root canvas and takes its camera and layer,
            // so it renders in the same space as the 3D UI element.
            transform.SetParent(parent.transform, false);

            _canvas.worldCamera = parent.worldCamera;
            this.sortingOrder = 2;
            this.sortingLayer = SortingLayer.NameToID("3DUI");
            gameObject.layer = parent.gameObject.layer;
        }

        transform.position = GetAnchoredPosition(true);
    }

    public void SetAnchorChecker(Func<bool> anchorChecker)
    {
        _anchorChecker = anchorChecker;
    }

    public void SetTargetResolver(Func<Vector3[]> targetResolver)
    {
        // Raycasts are off while a target sequence is set, so clicks reach the UI underneath.
        _icon.raycastTarget = targetResolver == null;

        _targetResolver = targetResolver;

        if(targetResolver != null)
        {
            // Only marks that a sequence is active; Update builds a new interpolator for each
            // step.
            _interpolator = new TransformInterpolator(transform,
                new SigmoidalInterpolator(), 2);
        }
        else
        {
            _interpolator = null;
        }
    }

    bool CanShow()
    {
        return !Panel.IsShowing<WorldSpacePanel>();
    }

    void Update()
    {
        // All three conditions are required; a failing checker or show check hides the icon
        // without dismissing it.
        bool anchorVisible =
            _anchor != null && _anchorChecker() && showCheck();

        if(anchorVisible)
        {
            if (!_icon.enabled)
                OnPointerEnabled();

            _icon.enabled = true;

            if (_interpolator != null)
            {
                // A new step starts only after the current one has finished.
                if (_interpolator.isTransforming)
                    return;

                var targets = _targetResolver();

                // With three targets the index cycles 0, 1, 2, 0. On 0, the pointer snaps back to
                // the anchor and then accelerates toward targets[0].
                if(_currentTarget == 0 || _currentTarget >= targets.Length)
                {
                    // We seem to have jumped ahead in position or regressed
                    // backwards. Just re-position at the start of the sequence.
                    _currentTarget = 0;
                    transform.position = GetAnchoredPosition(anchorVisible);
                }

                // A single target means every step starts at the anchor and moves sigmoidally to
                // it over 2 seconds.
                if(targets.Length == 1)
                {
                    _interpolator = new TransformInterpolator(transform,
                        new SigmoidalInterpolator(), 2);
                }
                else if (_currentTarget == 0)
                {
                    // Start of sequence
                    _interpolator = new TransformInterpolator(transform,
                        new AccelerateInterpolator(1), 1);
                }
                else if(_currentTarget == targets.Length - 1)
                {
                    // End of sequence
                    _interpolator = new TransformInterpolator(transform,
                        new DecelerateInterpolator(), 1);
                }
                else
                {
                    // Duration is 0.005 per unit of distance, capped at 0.5: a 60-unit gap gives
                    // 0.3 s, and a 200-unit gap is capped at 0.5 s.
                    var diff = Vector3.Distance(targets[_currentTarget],
                        targets[_currentTarget + 1]);
                    _interpolator = new TransformInterpolator(transform,
                        new LinearInterpolator(), Mathf.Min(diff * 0.005f, 0.5f));
                }

                _interpolator.Transform(targets[_currentTarget], timeOffset: 0);
                // The index wraps, so the step after the last target resets to the anchor.
                _currentTarget = (_currentTarget + 1) % targets.Length;
            }
            else
            {
                transform.position = GetAnchoredPosition(anchorVisible);
            }
        }
        else
        {
            if(_icon.enabled)
            {
                _icon.enabled = false;
                OnPointerDisabled();
            }
        }
    }

    void OnPointerEnabled()
    {
        // Re-resolved because the anchor may have changed while hidden. A canvas pointer is moved
        // to last sibling so it draws over its siblings.
        _anchor = _anchorResolver();

        if (_isCanvasPointer)
            transform.SetAsLastSibling();

        transform.position = GetAnchoredPosition(true);
    }

    void OnPointerDisabled()
    {
        if (_interpolator != null)
            _interpolator.Stop();

        // When the pointer is shown again, the sequence restarts from the anchor.
        _currentTarget = 0;       
    }

    Vector3 GetAnchoredPosition(bool anchorVisible)
    {
        if (_anchor == null)
            return Vector3.zero;

        if (_isCanvasPointer)
            return _anchor.position;

        // A 3D anchor's world position is turned into screen coordinates.
        return Camera.main.WorldToScreenPoint(_anchor.position);
    }

    public void Dismiss()
    {
        OnPointerDisabled();

        _icon.enabled = false;

        // delay dispose
        ObjectPool.Dispose(gameObject, 0.05f);

        _anchorChecker = () => true;
        _anchorResolver = () => null;
        _interpolator = null;
        _currentTarget = 0;
        _targetResolver = () => null;
        this.sortingOrder = 0;
        _anchor = null;
        this.interactable = true;

        current.Remove(this);
    }

    public static void DismissAll()
    {
        // Iterates over a copy because Dismiss removes entries from current.
        new List<TutorialPointer>(current).ForEach(tp => tp.Dismiss());
    }

    /// <summary>
    /// For a canvas anchor, a parent Button has its onClick invoked and the click counts as
    /// handled. Any other Selectable is selected, and the click then falls through to the
    /// ClickableComponent lookup that 3D anchors use directly. With no handler, false is returned.
    /// </summary>
    public override bool OnClick(PointerEventData eventData)
    {
        if(_anchor != null)
        {
            Selectable selectable;

            if(_isCanvasPointer)
            {
                selectable = _anchor.GetComponentInParent<Selectable>();
                var button = selectable as Button;

                if(button != null)
                {
                    button.onClick.Invoke();
                    return true;
                }
                else if(selectable != null)
                {
                    selectable.Select();
                }
            }

            var anchorClickable = _anchor.GetComponentInParent<ClickableComponent>();

            if(anchorClickable != null)
                return anchorClickable.OnClick(eventData);
        }

        return false;
    }

    protected override bool ShouldPlayClickSound() => false;

    public static void SetVisibility(bool visible)
    {
        current.ForEach(tp => tp.gameObject.SetActive(visible));
    }

    public int sortingOrder
    {
        get { return _canvas.sortingOrder; }
        set {
            // A value of 0 means no sorting override; any other value overrides the sorting with
            // that order.
            _canvas.overrideSorting = value != 0;

            if(value != 0)
            {
                _canvas.sortingOrder = value;
            }
        }
    }

    public int sortingLayer
    {
        get { return _canvas.sortingLayerID; }
        set { _canvas.sortingLayerID = value; }
    }
}

/*
 * Base for a panel anchored to a map object. Awake builds the shared prefab from the pool, fills
 * the main and optional side, top and bottom areas from subclass factories, and wires the
 * pie-slice action list. ApplyObject positions the panel at the object, fits it on screen,
 * refocuses the camera if the panel moved, and loads the current category's actions. Each action
 * item's drag callbacks pass through OnDrag and OnDragEnd, which track entry into the focused
 * object's bounds and set the item's dropResult. OnDismiss unsubscribes from input and tells the
 * object it lost focus.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class FloatingPanel : Panel
{
    public const int ACTIONS_DEFAULT = 0;
    public const float DEFAULT_HIT_RECT_FACTOR = 0.7f;

    protected RectTransform _panel;
    protected RectTransform _frame;
    protected RectTransform _defaultDropTarget;

    protected RectTransform _content;
    protected RectTransform _sideContent;
    protected RectTransform _topContent;
    protected RectTransform _bottomContent;

    MaskedImage _smallPieBackground;
    MaskedImage _regularPieBackground;
    GameObject _pieSlice;

    protected PieSliceList _list;
    Button _pageSwitch;
    protected int _currentCategory;

    bool _dragInFrame;
    bool _isAnchored;

    protected override void Awake()
    {
        _panel = ObjectPool.GetObject<GameObject>(Prefabs.UI_FLOATING_PANEL).transform as RectTransform;
        _panel.SetParent(transform, false);
        _frame = _panel.Find("Frame") as RectTransform;
        _defaultDropTarget = _frame.GetChild(0) as RectTransform;
        _pieSlice = _panel.Find("PieSlice").gameObject;
        _pageSwitch = _pieSlice.transform.Find("PageSwitch").GetComponent<Button>();
        Utils.SetListener(_pageSwitch.onClick, OnPageSwitchClick);
        _list = _panel.GetComponentInChildren<PieSliceList>();

        _content = _panel.Find("Panel") as RectTransform;
        _sideContent = _panel.Find("SidePanel") as RectTransform;
        _topContent = _panel.Find("TopPanel") as RectTransform;
        _bottomContent = _panel.Find("BottomPanel") as RectTransform;

        // The pie's first child is the regular background; the second is the small one used for
        // two or fewer actions.
        _regularPieBackground = _pieSlice.transform.GetChild(0).GetComponent<MaskedImage>();
        _smallPieBackground = _pieSlice.transform.GetChild(1).GetComponent<MaskedImage>();

        Transform view = CreateContentView();
        // With no main view, the main area is hidden and left out of GetScreenRect. The optional
        // areas are activated only when their factory returns a view.
        if (view == null)
        {
            _content.gameObject.SetActive(false);
        }
        else
        {
            view.SetParent(_content, false);
        }

        TryCreateView(_sideContent, CreateSideContentView);
        TryCreateView(_topContent, CreateTopContentView);
        TryCreateView(_bottomContent, CreateBottomContentView);

        if (Utils.IsIphoneX())
        {
            var selfRect = transform as RectTransform;
            selfRect.offsetMin = new Vector2(selfRect.offsetMin.x, selfRect.offsetMin.y + 12);
        }
        

        // The base Awake runs only after all child lookups and content views are in place.
        base.Awake();
    }

    void TryCreateView(RectTransform container, Func<Transform> method)
    {
        Transform view = method();
        if (view != null)
        {
            container.gameObject.SetActive(true);
            view.SetParent(container, false);
        }
    }

    protected abstract Transform CreateContentView();

    protected virtual Transform CreateSideContentView()
    {
        return null;
    }

    protected virtual Transform CreateTopContentView()
    {
        return null;
    }

    protected virtual Transform CreateBottomContentView()
    {
        return null;
    }

    void OnPageSwitchClick()
    {
        _list.ScrollToNextPage();
    }

    public override View Show(object obj, Transform parent)
    {
        // This subscription is removed only in OnDismiss, so every Show needs a matching dismissal
        // to avoid duplicate handlers.
        InputModule.onInputStart += OnInputStarted;
        return base.Show(obj, parent);
    }

    protected override void ApplyObject(object obj)
    {
        // The object must be a Component, and its world position is the anchor. The height is
        // clamped first and the panel is then placed and shifted on screen. The pie rotation pivot
        // is read only after that final move.
        Vector3 anchorPosition = (obj as Component).transform.position;
        transform.localScale = Vector3.one;
        FitInParent();
        StickToAnchor(anchorPosition);
        bool positionChanged = FitOnScreen();
        _list.pieRotationPivot = _panel.position;
        Focus(obj, positionChanged);
        DisplayActions(_currentCategory);
        _isAnchored = true;
    }

    void FitInParent()
    {
        Rect parentRect = GetFloatingRect();
        // Example: a 900 px content rect in an 800 px floating rect at scale factor 2 sets the
        // panel height to 400 canvas units.
        if (GetScreenRect().height > parentRect.height)
        {
            _panel.sizeDelta = new Vector2(_panel.sizeDelta.x, parentRect.height / canvas.scaleFactor);
        }
    }

    protected virtual void Focus(object obj, bool positionChanged)
    {
        if (positionChanged)
        {
            var pos = (obj as Component).transform.position;
            CameraController.instance.FocusOnTarget(pos, GetScreenFreeSpace(), 1f);
        }
    }

    protected override RectTransform GetContainer()
    {
        return _panel;
    }

    public override Rect GetScreenRect()
    {
        // The rect starts inverted so that the first encapsulated rect replaces it. With no part
        // active, it stays inverted.
        Rect rect = Rect.MinMaxRect(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);
        if (_content.gameObject.activeSelf)
        {
            rect = Utils.Encapsulate(rect, Utils.GetScreenRect(_content.GetChild(0) as RectTransform));
        }

        if (_pieSlice.gameObject.activeSelf)
        {
            rect = Utils.Encapsulate(rect, Utils.GetScreenRect(_pieSlice.GetComponentInChildren<MaskedImage>().transform as RectTransform));
        }

        if (_sideContent.gameObject.activeSelf)
        {
            rect = Utils.Encapsulate(rect, Utils.GetScreenRect(_sideContent));
        }

        if (_bottomContent.gameObject.activeSelf)
        {
            rect = Utils.Encapsulate(rect, Utils.GetScreenRect(_bottomContent));
        }

        if (_topContent.gameObject.activeSelf)
        {
            rect = Utils.Encapsulate(rect, Utils.GetScreenRect(_topContent));
        }

        return rect;
    }

    public Rect GetFloatingRect()
    {
        return Utils.GetScreenRect(transform as RectTransform);
    }

    public ListItem GetActionView(int index)
    {
        return _list.GetItem(index);
    }

    public ListItem FindActionView(Predicate<ListItem> predicate)
    {
        return _list.FindItem(predicate);
    }

    protected virtual void DisplayActions(int category)
    {
        _currentCategory = category;
        var adapter = GetAdapter(category);
        // The pie shows for one or more actions, and the page switch only for more than five. For
        // example, three actions give a pie with the regular background and no page switch.
        _pieSlice.SetActive(adapter != null && adapter.GetCount() > 0);
        _pageSwitch.gameObject.SetActive(adapter != null && adapter.GetCount() > 5);

        if (adapter != null)
        {
            bool isTwoItemLayout = adapter.GetCount() <= 2;
            _regularPieBackground.gameObject.SetActive(!isTwoItemLayout);
            _smallPieBackground.gameObject.SetActive(isTwoItemLayout);
            _list.maskedBackground = isTwoItemLayout ? _smallPieBackground : _regularPieBackground;

            // Each item the adapter creates gets this panel's drag handlers.
            adapter.onItemCreated = OnActionItemCreated;
            _list.SetAdapter(adapter);
            OnCategoryChanged(category);
        }
    }

    protected abstract RecyclerAdapter GetAdapter(int category);

    public void RefreshActions()
    {
        _list.Refresh();
    }

    void OnActionItemCreated(DragObject item)
    {
        item.onDownWhenDisabledEvent = OnDragWhenDisabled;
        item.onDragEndEvent = OnDragEnd;
        item.onDragStartEvent = OnDragStart;
        item.onDragEvent = OnDrag;
    }

    protected virtual void OnCategoryChanged(int current)
    {

    }

    void OnInputStarted(int pointerIndex)
    {
        if (IsPointerOnFocusedObject(InputModule.GetPosition(pointerIndex)))
        {
            OnInputOnFocusedObjectStarted(pointerIndex);
        }
    }

    protected virtual void OnInputOnFocusedObjectStarted(int pointerIndex)
    {

    }

    protected virtual void OnDragWhenDisabled(DragObject item)
    {

    }

    protected virtual void OnDragStart(DragObject item)
    {
        _list.OnDragStarted();
    }

    protected virtual bool OnDrag(DragObject item)
    {
        // _dragInFrame records whether the item is over the focused object, so enter and exit fire
        // once per crossing. Only OnFrameEnter's result can stop a drag; every other case
        // continues it.
        if (IsPointerOnFocusedObject(item.dragPosition))
        {
            if (!_dragInFrame)
            {
                _dragInFrame = true;
                return OnFrameEnter(item);
            }
        }
        else if (_dragInFrame)
        {
            _dragInFrame = false;
            OnFrameExit(item);
        }

        return true;
    }

    protected virtual bool OnFrameEnter(DragObject item)
    {
        return true;
    }

    protected virtual void OnFrameExit(DragObject item)
    {

    }

    protected virtual void OnDragEnd(DragObject item)
    {
        // If the drag ended over the object, OnDragEndInFrame accepted it and no result was set,
        // the item becomes DROPPED. Otherwise NONE becomes CANCELLED, so the item animates back. A
        // result already set is kept.
        if (_dragInFrame)
        {
            _dragInFrame = false;
            if (OnDragEndInFrame(item) && item.dropResult == DragObject.DropResult.NONE)
            {
                item.dropResult = DragObject.DropResult.DROPPED;
                return;
            }
        }

        if (item.dropResult == DragObject.DropResult.NONE)
        {
            item.dropResult = DragObject.DropResult.CANCELLED;
        }
    }

    protected virtual bool OnDragEndInFrame(DragObject item)
    {
        return false;
    }

    protected void StickToAnchor(Vector3 anchorPosition)
    {
        // Rounding the canvas point keeps the panel on whole units.
        _panel.position = Utils.Round(UIController.WorldToCanvasPoint(anchorPosition));
    }

    protected bool FitOnScreen()
    {
        Rect parentRect = GetFloatingRect();
        Vector2 oldPosition = _panel.anchoredPosition;
        Utils.FitInRect(_panel, parentRect, GetScreenRect());
        // Returns true only when fitting moved the panel; ApplyObject uses this to decide whether
        // to refocus the camera.
        return oldPosition != _panel.anchoredPosition;
    }

    public override Rect GetScreenFreeSpace()
    {
        return Utils.GetScreenRect(_frame);
    }

    public override bool HasPointer(bool canvasOnly = false)
    {
        bool hasPointer = base.HasPointer(canvasOnly);
        if (!hasPointer)
        {
            // Outside the base area, a pointer over the focused object also counts. The exception
            // is when only canvas hits are requested and this panel dismisses on focused-object
            // drags.
            if (!canvasOnly || !ShouldDismissOnFocusedObjectDrag())
            {
                if (_object != null)
                {
                    hasPointer = IsPointerOnFocusedObject(Input.mousePosition);
                }
            }
        }

        return hasPointer;
    }

    protected virtual bool IsPointerOnFocusedObject(Vector3 location)
    {
        // Casts a ray from the main camera through the screen point and tests it against the
        // focused object's bounds.
        Bounds bounds = GetObjectBounds();
        Ray ray = Camera.main.ScreenPointToRay(location);
        return bounds.IntersectRay(ray);
    }

    protected virtual Bounds GetObjectBounds()
    {
        return focusedObject.GetBounds();
    }

    public void SwitchFocusedObject(object obj)
    {
        // A non-null object must be a MapObject: this panel is dismissed and that object receives
        // a click. A null object calls Recreate instead.
        if (obj != null)
        {
            var mapObject = obj as MapObject;
            Dismiss();
            mapObject.OnClick(null);
            return;
        }

        Recreate();
    }

    protected virtual bool ShouldDismissOnFocusedObjectDrag()
    {
        return true;
    }

    protected override void Dispose()
    {
        // The return to the pool is delayed by 0.3 seconds rather than made at once.
        ObjectPool.Dispose(gameObject, 0.3f);
    }

    protected override void OnDismiss()
    {
        base.OnDismiss();
        _isAnchored = false;
        InputModule.onInputStart -= OnInputStarted;

        // focusedObject is null when the shown object is not a MapObject.
        if (focusedObject != null)
        {
            focusedObject.OnFocusLost();
        }
    }

    public int currentCategory
    {
        get
        {
            return _currentCategory;
        }
    }

    public bool isAnchored
    {
        get
        {
            return _isAnchored;
        }
    }

    public MapObject focusedObject
    {
        get
        {
            return _object as MapObject;
        }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Row or cell of a list: carries the bound object and its position, caches child components looked
/// up by path, and raises onClick on a click and onTooltip when held.
/// </summary>
public class ListItem : DragObject
{
    public Action<ListItem> onClick;
    public Action<ListItem> onTooltip;

    [SerializeField]
    RectTransform _tooltipAnchor;

    Dictionary<string, Component> _cachedComponents = new Dictionary<string, Component>();
    BadgedButton _badge;
    bool _showingTooltip;

    public object tagObject { get; set; }

    public int index { get; set; }

    /// <summary>
    /// Lookups that find nothing are not cached, so a child added later is still found.
    /// </summary>
    public T GetCachedComponent<T>(string path) where T : Component
    {
        string key = typeof(T).FullName + ":" + path;
        Component component;
        if (!_cachedComponents.TryGetValue(key, out component) || component == null)
        {
            Transform child = transform.Find(path);
            component = child != null ? child.GetComponent<T>() : null;
            if (component != null)
            {
                _cachedComponents[key] = component;
            }
        }
        return component as T;
    }

    /// <summary>
    /// Runs the action on every cached component of type T.
    /// </summary>
    public void GetCachedComponents<T>(Action<T> action) where T : Component
    {
        foreach (Component component in _cachedComponents.Values)
        {
            T c = component as T;
            if (c != null)
            {
                action(c);
            }
        }
    }

    public override bool OnClick(PointerEventData eventData)
    {
        if (onClick == null)
        {
            return false;
        }
        onClick(this);
        return true;
    }

    protected override void OnBeforeLongClick()
    {
        base.OnBeforeLongClick();
        if (onTooltip != null && !dragging)
        {
            _showingTooltip = true;
            onTooltip(this);
        }
    }

    /// <summary>
    /// The tooltip closes itself when the input ends, so it no longer counts as this item's.
    /// </summary>
    protected override void OnInputEnd(int pointerId, bool canceled)
    {
        if (pointerId == trackedPointerId)
        {
            _showingTooltip = false;
        }
        base.OnInputEnd(pointerId, canceled);
    }

    protected override void OnDragStarted()
    {
        CancelTooltip();
        base.OnDragStarted();
    }

    /// <summary>
    /// Closes the tooltip this item opened, if it is still up.
    /// </summary>
    public void CancelTooltip()
    {
        if (_showingTooltip)
        {
            _showingTooltip = false;
            Tooltip.DismissCurrent();
        }
    }

    public override void Dispose()
    {
        CancelTooltip();
        onClick = null;
        onTooltip = null;
        tagObject = null;
        base.Dispose();
    }

    public RectTransform rectTransform
    {
        get { return transform as RectTransform; }
    }

    public RectTransform tooltipAnchor
    {
        get { return _tooltipAnchor != null ? _tooltipAnchor : rectTransform; }
    }

    public BadgedButton badge
    {
        get
        {
            if (_badge == null)
            {
                _badge = GetComponentInChildren<BadgedButton>(true);
            }
            return _badge;
        }
    }

    /// <summary>
    /// The row's ListItem (added if the prefab has none) bound to forObject, sending its clicks to
    /// onClick.
    /// </summary>
    public static ListItem Bind(GameObject row, int position, object forObject, Action<ListItem> onClick)
    {
        ListItem item = row.GetOrAddComponent<ListItem>();
        item.tagObject = forObject;
        item.index = position;
        item.onClick = onClick;
        return item;
    }

    /// <summary>
    /// Rebinds every active row under container to its current object.
    /// </summary>
    public static void RefreshRows(Transform container, Action<ListItem> updateRow)
    {
        foreach (Transform child in container)
        {
            ListItem item = child.GetComponent<ListItem>();
            if (item != null && child.gameObject.activeSelf && item.tagObject != null)
            {
                updateRow(item);
            }
        }
    }
}

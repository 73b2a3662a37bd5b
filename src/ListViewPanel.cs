using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel listing the items of GetList(obj), with the same row template as ListView. Rows are
/// recycled by the RecyclerLayout of the list container, or made directly when it has none.
/// </summary>
public abstract class ListViewPanel : Panel
{
    /// <summary>
    /// Told about every item click after the panel handled it (tutorial steps listen here).
    /// </summary>
    public Action<ListItem> onItemClick;

    ScrollRect _scrollRect;
    Transform _listContainer;
    RecyclerLayout _layout;

    protected abstract IEnumerable GetList(object obj);

    protected abstract string GetRowPrefabName();

    protected abstract void OnCreateRow(ListItem row, object forObject);

    protected abstract void UpdateRow(ListItem item);

    protected virtual void OnBeforePopulate(ListItem item, object forObject)
    {
    }

    public virtual void OnItemClick(ListItem item)
    {
        if (onItemClick != null)
        {
            onItemClick(item);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _scrollRect = GetComponentInChildren<ScrollRect>(true);
        if (_scrollRect != null)
        {
            listContainer = _scrollRect.content;
        }
    }

    protected override void ApplyObject(object obj)
    {
        // The object whose list shows (a tab may apply another one), so Recreate rebuilds that list.
        _object = obj;
        IEnumerable list = GetList(obj);
        List<object> items = list != null ? Utils.ToList<object>(list) : new List<object>();
        if (layout != null)
        {
            // A new adapter per data set; SetAdapter returns the previous rows to the pool.
            layout.SetAdapter(new Adapter(items, this));
            return;
        }

        foreach (Transform child in listContainer.ToList())
        {
            if (child.GetComponent<ListItem>() != null)
            {
                ObjectPool.Dispose(child.gameObject);
            }
        }
        for (int i = 0; i < items.Count; i++)
        {
            GameObject row = ObjectPool.GetObject(GetRowPrefabName());
            row.transform.SetParent(listContainer, false);
            OnCreateRow(GetOrCreateItem(row, i, items[i]), items[i]);
        }
    }

    ListItem GetOrCreateItem(GameObject row, int position, object forObject)
    {
        return ListItem.Bind(row, position, forObject, OnItemClick);
    }

    /// <summary>
    /// Rebinds every visible row to its current object.
    /// </summary>
    public void RefreshList()
    {
        ListItem.RefreshRows(listContainer, UpdateRow);
    }

    protected override void LazyUpdate()
    {
        RefreshList();
    }

    public Transform listContainer
    {
        get { return _listContainer; }
        set
        {
            _listContainer = value;
            _layout = value != null ? value.GetComponent<RecyclerLayout>() : null;
        }
    }

    public RecyclerLayout layout
    {
        get { return _layout; }
    }

    public ScrollRect scrollRect
    {
        get { return _scrollRect; }
    }

    class Adapter : ListAdapter<object>
    {
        ListViewPanel _panel;

        public Adapter(List<object> items, ListViewPanel panel) : base(items)
        {
            _panel = panel;
        }

        protected override ListItem CreateView(int position)
        {
            GameObject row = ObjectPool.GetObject(_panel.GetRowPrefabName());
            ListItem item = _panel.GetOrCreateItem(row, position, _items[position]);
            _panel.OnCreateRow(item, _items[position]);
            return item;
        }

        /// <summary>
        /// OnBeforePopulate still sees the object the recycled row showed before.
        /// </summary>
        protected override void PrepareView(int position, ListItem cachedView)
        {
            _panel.OnBeforePopulate(cachedView, _items[position]);
            cachedView.tagObject = _items[position];
            cachedView.index = position;
            _panel.UpdateRow(cachedView);
        }
    }
}

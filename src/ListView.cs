using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View listing the items of GetList(obj) as rows made from GetRowPrefabName(). A new row is bound
/// with OnCreateRow, a reused one with OnBeforePopulate and UpdateRow; clicks go to OnItemClick.
/// </summary>
public abstract class ListView : View
{
    [SerializeField]
    protected ScrollRect _scrollRect;

    [SerializeField]
    Transform _listContainer;

    protected abstract IEnumerable GetList(object obj);

    protected abstract string GetRowPrefabName();

    protected abstract void OnCreateRow(ListItem row, object forObject);

    protected abstract void UpdateRow(ListItem item);

    /// <summary>
    /// Called before a row already bound to item.tagObject is bound to forObject.
    /// </summary>
    protected virtual void OnBeforePopulate(ListItem item, object forObject)
    {
    }

    public virtual void OnItemClick(ListItem item)
    {
    }

    protected virtual void Awake()
    {
        if (_scrollRect == null)
        {
            _scrollRect = GetComponentInChildren<ScrollRect>(true);
        }
        if (_listContainer == null)
        {
            _listContainer = _scrollRect != null ? _scrollRect.content : transform;
        }
    }

    /// <summary>
    /// Rows already in the container are rebound in order; missing ones are created and the rest
    /// go back to the pool. Children without a ListItem are left alone.
    /// </summary>
    protected override void ApplyObject(object obj)
    {
        List<object> items = GetItems(obj);
        List<ListItem> rows = new List<ListItem>();
        foreach (Transform child in _listContainer)
        {
            ListItem row = child.GetComponent<ListItem>();
            if (row != null)
            {
                rows.Add(row);
            }
        }
        for (int i = 0; i < items.Count; i++)
        {
            if (i < rows.Count)
            {
                ListItem item = rows[i];
                OnBeforePopulate(item, items[i]);
                item.tagObject = items[i];
                item.index = i;
                item.gameObject.SetActive(true);
                UpdateRow(item);
            }
            else
            {
                GameObject row = GetRow(i);
                row.transform.SetParent(_listContainer, false);
                OnCreateRow(GetOrCreateItem(row, i, items[i]), items[i]);
            }
        }
        for (int i = rows.Count - 1; i >= items.Count; i--)
        {
            ObjectPool.Dispose(rows[i].gameObject);
        }
    }

    protected List<object> GetItems(object obj)
    {
        IEnumerable list = GetList(obj);
        return list != null ? Utils.ToList<object>(list) : new List<object>();
    }

    protected GameObject GetRow(int position)
    {
        return ObjectPool.GetObject(GetRowPrefabName());
    }

    /// <summary>
    /// The row's ListItem (added if the prefab has none) is bound to forObject and sends its clicks
    /// to OnItemClick.
    /// </summary>
    protected ListItem GetOrCreateItem(GameObject row, int position, object forObject)
    {
        return ListItem.Bind(row, position, forObject, OnItemClick);
    }

    /// <summary>
    /// Rebinds every active row to its current object.
    /// </summary>
    public void RefreshList()
    {
        ListItem.RefreshRows(_listContainer, UpdateRow);
    }

    protected override void LazyUpdate()
    {
        RefreshList();
    }

    public Transform listContainer
    {
        get { return _listContainer; }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pie-slice menu of ListItems made by a RecyclerAdapter, shown PAGE_SIZE at a time. The next page
/// turns in by rotating the slice around pieRotationPivot.
/// </summary>
public class PieSliceList : MonoBehaviour
{
    public const int PAGE_SIZE = 5;
    const float PAGE_TURN_ANGLE = 90f;
    const float PAGE_TURN_TIME = 0.3f;

    RecyclerAdapter _adapter;
    List<ListItem> _items = new List<ListItem>();
    int _page;
    float _angle;
    Coroutine _pageTurn;

    public Vector3 pieRotationPivot { get; set; }

    /// <summary>
    /// Background of the slice; it turns together with the items.
    /// </summary>
    public MaskedImage maskedBackground { get; set; }

    public void SetAdapter(RecyclerAdapter adapter)
    {
        StopPageTurn();
        if (_adapter != null)
        {
            _adapter.onDataSetChanged = null;
        }
        _adapter = adapter;
        _adapter.onDataSetChanged = Refresh;
        _page = 0;
        Rebuild();
    }

    /// <summary>
    /// Rebinds the items to the adapter data; they are made again only when the count changed.
    /// </summary>
    public void Refresh()
    {
        if (_adapter == null)
        {
            return;
        }
        if (_items.Count != _adapter.GetCount())
        {
            Rebuild();
            return;
        }
        for (int i = 0; i < _items.Count; i++)
        {
            _adapter.GetView(i, _items[i]);
        }
        ShowPage(Mathf.Min(_page, GetPageCount() - 1));
    }

    void Rebuild()
    {
        foreach (ListItem item in _items)
        {
            item.Dispose();
        }
        _items.Clear();
        for (int i = 0; i < _adapter.GetCount(); i++)
        {
            ListItem item = _adapter.GetView(i, null);
            item.transform.SetParent(transform, false);
            _items.Add(item);
        }
        ShowPage(Mathf.Min(_page, GetPageCount() - 1));
    }

    void ShowPage(int page)
    {
        _page = Mathf.Max(0, page);
        for (int i = 0; i < _items.Count; i++)
        {
            _items[i].gameObject.SetActive(i / PAGE_SIZE == _page);
        }
    }

    int GetPageCount()
    {
        return Mathf.Max(1, Mathf.CeilToInt((float)_items.Count / PAGE_SIZE));
    }

    public void ScrollToNextPage()
    {
        if (_pageTurn != null || GetPageCount() < 2 || isDragging)
        {
            return;
        }
        _pageTurn = StartCoroutine(TurnPage((_page + 1) % GetPageCount()));
    }

    /// <summary>
    /// The slice turns out, shows the next page, and turns back in from the other side.
    /// </summary>
    IEnumerator TurnPage(int page)
    {
        yield return Turn(0f, PAGE_TURN_ANGLE);
        ShowPage(page);
        yield return Turn(-PAGE_TURN_ANGLE, 0f);
        _pageTurn = null;
    }

    IEnumerator Turn(float from, float to)
    {
        float half = PAGE_TURN_TIME / 2f;
        for (float t = 0f; t < half; t += Time.deltaTime)
        {
            SetAngle(Mathf.Lerp(from, to, t / half));
            yield return null;
        }
        SetAngle(to);
    }

    void SetAngle(float angle)
    {
        float delta = angle - _angle;
        _angle = angle;
        transform.RotateAround(pieRotationPivot, Vector3.forward, delta);
        if (maskedBackground != null)
        {
            maskedBackground.transform.RotateAround(pieRotationPivot, Vector3.forward, delta);
        }
    }

    /// <summary>
    /// A turn in progress ends at once, on the page it was turning to.
    /// </summary>
    void StopPageTurn()
    {
        if (_pageTurn != null)
        {
            StopCoroutine(_pageTurn);
            _pageTurn = null;
            if (_angle > 0f)
            {
                ShowPage((_page + 1) % GetPageCount());
            }
        }
        SetAngle(0f);
    }

    /// <summary>
    /// An item started being dragged out, so the slice stops turning under it.
    /// </summary>
    public void OnDragStarted()
    {
        StopPageTurn();
    }

    void OnDisable()
    {
        StopPageTurn();
    }

    public ListItem GetItem(int index)
    {
        return _items[index];
    }

    public ListItem FindItem(Predicate<ListItem> predicate)
    {
        return _items.Find(predicate);
    }

    public bool isDragging
    {
        get { return _items.Exists(i => i.dragging); }
    }
}

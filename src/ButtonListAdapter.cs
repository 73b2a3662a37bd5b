/*
 * Feeds a recycler with one pooled button per sprite name. The count comes from the icon list and
 * views are drawn from the object pool. Each bind tags the view with its icon name and index,
 * draws the sprite into its Icon child and routes clicks to the supplied delegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Recycler view adapter with buttons created from a list of sprite names.
/// </summary>
public class ButtonListAdapter : RecyclerAdapter
{
    private Action<int, ListItem> _clickDelegate;
    private List<string> _icons;

    public ButtonListAdapter(List<string> icons, Action<int, ListItem> clickDelegate)
    {
        _clickDelegate = clickDelegate;
        _icons = icons;
    }

    public override int GetCount()
    {
        return _icons.Count;
    }

    protected override ListItem CreateView(int position)
    {
        return ObjectPool.GetObject<GameObject>(Prefabs.UI_BUTTON).GetOrAddComponent<ListItem>();
    }

    protected override void PrepareView(int position, ListItem cachedView)
    {
        cachedView.tagObject = _icons[position];
        cachedView.index = position;

        Button b = cachedView.GetComponent<Button>();
        // Rebound on every bind so a recycled view reports the position it now shows.
        b.onClick.SetListener(() => _clickDelegate.Invoke(position, cachedView));

        UIController.DisplaySprite(_icons[position], cachedView.GetCachedComponent<Image>("Icon"));
    }
}

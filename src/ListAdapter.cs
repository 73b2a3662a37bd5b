/*
 * An adapter over a list of items. Count and item lookup read the list directly. SetItems swaps in
 * the given list by reference and then raises onDataSetChanged.
 */
using System.Collections.Generic;

public abstract class ListAdapter<T> : RecyclerAdapter
{
    protected List<T> _items;

    public ListAdapter() : this(new List<T>())
    {
    }

    public ListAdapter(List<T> items)
    {
        _items = items;
    }

    public void SetItems(List<T> items)
    {
        _items = items;
        if (onDataSetChanged != null)
        {
            onDataSetChanged();
        }
    }

    public override int GetCount()
    {
        return _items.Count;
    }

    public T GetItem(int index)
    {
        return _items[index];
    }

    public List<T> items
    {
        get
        {
            return _items;
        }
    }
}

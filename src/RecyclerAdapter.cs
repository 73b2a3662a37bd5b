/*
 * Base for adapters that feed a recycled list. GetView creates a view only when no cached one is
 * passed and fires onItemCreated just for that new view. It then stamps the position, lets the
 * subclass fill the view, and activates it.
 */
using System;

public abstract class RecyclerAdapter
{
	public Action onDataSetChanged;
	public Action<ListItem> onItemCreated;

	public abstract int GetCount();
	protected abstract ListItem CreateView(int position);
	protected abstract void PrepareView(int position, ListItem cachedView);

	protected RecyclerAdapter()
	{

	}

	public ListItem GetView(int position, ListItem cachedView)
	{
		if (cachedView == null)
		{
			cachedView = CreateView(position);
			if (onItemCreated != null)
				onItemCreated(cachedView);
		}
		cachedView.index = position;
		PrepareView(position, cachedView);
		cachedView.gameObject.SetActive(true);
		return cachedView;
	}
}

/*
 * Makes a ListView use a RecyclerLayout when its list container has one. ApplyObject shows the
 * optional loading view and calls RequestDataLoad. Subclasses may override RequestDataLoad, but
 * must call OnDataAvailable for an adapter ever to be set. OnDataAvailable wraps the list from
 * GetList in a ListViewAdapter, gives it to the layout, and hides the loading view. The nested
 * adapter forwards row creation and population back to the list view's hooks. Without a layout,
 * the base ApplyObject runs instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class RecyclerListView : ListView 
{
	private RecyclerLayout _layout;

	[SerializeField] private Transform _loadingView;

	public RecyclerAdapter adapter { get { return _layout.adapter; } }

	protected override void Awake()
	{
		base.Awake();

		// Without a scroll rect, _layout stays null and every path falls back to base ListView
		// behaviour.
		if(_scrollRect != null)
			_layout = listContainer.GetComponent<RecyclerLayout>();

		if (_loadingView != null)
		{
			_loadingView.GetComponentInChildren<Text>().text = Utils.GetLocalized("UI.Loading");
			_loadingView.gameObject.SetActive(false);
		}
	}

	protected override void ApplyObject(object obj)
	{
		if (_layout == null)
		{
			base.ApplyObject(obj);
			return;
		}

		if (_loadingView != null)
			_loadingView.gameObject.SetActive(true);

		RequestDataLoad();
	}

	protected virtual void RequestDataLoad()
	{
		OnDataAvailable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Releases the sprites of every cached item image whenever the view is disabled.
		DisposeSprites();
	}

	private void DisposeSprites()
	{
		if (_layout == null)
			return;
		foreach (Transform child in _layout.transform)
		{
			ListItem li = child.GetComponent<ListItem>();
			if (li != null)
			{
				li.GetCachedComponents<Image>(img =>
				{
					UIController.RemoveSprite(img, true);
				});
			}
		}
	}

	protected void OnDataAvailable()
	{
		ListViewAdapter listViewAdapter = new ListViewAdapter(GetList(_object), this);
		_layout.SetAdapter(listViewAdapter);

		if (_loadingView != null)
			_loadingView.gameObject.SetActive(false);
	}

	public RecyclerLayout layout { get { return _layout; } }
	
	public class ListViewAdapter : ListAdapter<object>
	{
		private RecyclerListView _listView;
		
		public ListViewAdapter(IEnumerable items, RecyclerListView listView) : base(Utils.ToList<object>(items))
		{
			this._listView = listView;
		}
		
		protected override void PrepareView (int position, ListItem cachedView)
		{
			// OnBeforePopulate runs while tagObject still holds the view's previous item.
			_listView.OnBeforePopulate(cachedView, _items[position]);
			cachedView.tagObject = _items[position];
			cachedView.index = position;
			_listView.UpdateRow(cachedView);
		}
		
		protected override ListItem CreateView (int position)
		{
			GameObject row = _listView.GetRow(position);
			ListItem item = _listView.GetOrCreateItem(row, position, _items[position]);
			_listView.OnCreateRow(item, _items[position]);
			return item;
		}
	}
}

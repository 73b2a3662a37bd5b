/*
 * Turns items into pooled iconic list views, tagging each view with its item and position and
 * styling its icon and arrow by whether dragging is enabled; the decorator runs last so it can
 * override that styling.
 */
using System.Collections;

public class PieSliceAdapter<T> : ListAdapter<T> {
	public System.Action<ListItem> decorator = (ListItem arg) => {};

	public PieSliceAdapter(IEnumerable items) : base(Utils.ToList<T>(items)) {}

	protected override ListItem CreateView(int position) {
		return ObjectPool.GetObject(Prefabs.UI_ICONIC_ITEM).GetOrAddComponent<ListItem>();
	}

	protected override void PrepareView(int position, ListItem cachedView) {
		cachedView.tagObject = _items[position];
		cachedView.index = position;
		cachedView.onEnabledStateChanged = OnEnabledStateChanged;
		cachedView.onTooltip = null;
		cachedView.badge.HideBadges();

		// Applies the current drag state at once, since a pooled view may keep styling from its
		// previous item.
		OnEnabledStateChanged(cachedView);
		decorator(cachedView);
	}

	private void OnEnabledStateChanged(DragObject obj) {
		var icon = (obj as ListItem).GetCachedComponent<UnityEngine.UI.Image>("Icon");
		icon.color = obj.dragEnabled? UnityEngine.Color.white : Colors.DISABLED_ITEM;

		var arrowImage = (obj as ListItem).GetCachedComponent<UnityEngine.UI.Image>("Arrow");
		arrowImage.gameObject.SetActive(obj.dragEnabled);
	}
}

/*
 * Runs the shop list. Main tabs pick buildings, animals or decorations, and a second tab row picks
 * a decoration subcategory, which is written into slot 2 of _mainCategoryTypes. The chosen
 * category Type flows through ApplyObject into GetList, which loads Shop products and sorts them.
 * OnCreateRow draws each row from the item's level, storage, price and instance-limit state.
 * Dragging a row unlocks the item if it can be unlocked, loads its prefab and hands the drag to
 * the map object. That object's drop verifier either spends the price or uses a stored decoration,
 * and when the drag ends the panel either reappears or is dismissed.
 */
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pairs a main category type with an optional list of subcategory types. subcategories stays null
/// until SetSubcategories is called, and that method returns this same instance so calls can be
/// chained.
/// </summary>
public class ShopCategory {
	private Type _mainCategory;
	private List<Type> _subcategories;

	public ShopCategory(Type main) {
		_mainCategory = main;
	}

	public ShopCategory SetSubcategories(List<Type> subcategories) {
		_subcategories = subcategories;
		return this;
	}

	public Type mainCategory {
		get {
			return _mainCategory;
		}
	}

	public List<Type> subcategories {
		get {
			return _subcategories;
		}
	}
}

public class ShopPanel : ListViewPanel {
	private CheckableButtonGroup _mainTabs;
	private CheckableButtonGroup _decorationTabs;

	[HideInInspector]
	public BadgedButton _buildingsButton;
	[HideInInspector]
	public BadgedButton _animalsButton;
	[HideInInspector]
	public BadgedButton _decorationsButton;
	[HideInInspector]
	public BadgedButton _pathsButton;
	
	/// <summary>
	/// A copy of MAIN_CATEGORIES, so slot 2 can be overwritten with the selected decoration
	/// subcategory without changing the Shop list itself.
	/// </summary>
	private Type[] _mainCategoryTypes = Shop.MAIN_CATEGORIES.ToArray();
	/// <summary>
	/// The category that Show always displays. Tab handlers and DisplayCategory update it.
	/// </summary>
	private Type _currentCategory = Shop.MAIN_CATEGORIES[0];

	private ShopItem _currentItem;
	/// <summary>
	/// The type picked through SelectItem. Its row pulses in OnCreateRow, and Show clears it.
	/// </summary>
	private Type _selectedType;

	protected override void Awake() {
		base.Awake();

		_mainTabs = GetComponent<TabGroup>().ForceAwake();
		_mainTabs.onTabChanged = OnMainTabSelected;
		
		_decorationTabs = transform.Find("Panel/CategoryPanel").GetComponent<TabGroup>().ForceAwake();
		_decorationTabs.onTabChanged = OnDecorationTabSelected;

		_buildingsButton = _mainTabs.GetButton(0) as BadgedButton;		// corresponds to Shop.MAIN_CATEGORIES
		_animalsButton = _mainTabs.GetButton(1) as BadgedButton;
		_decorationsButton = _mainTabs.GetButton(2) as BadgedButton;
		_pathsButton = _decorationTabs.GetButton(Array.IndexOf(Shop.DECORATION_CATEGORIES, typeof(PathFence))) as BadgedButton;

		_decorationTabs.SetCurrent(0, false);
		_mainTabs.SetCurrent(0, false);

		listContainer = transform.Find("Panel/ListView/Viewport/Content");
		
		// On iPhone X the right anchor is pulled in by 0.05 of the parent's width. For example, an
		// anchorMax.x of 1 becomes 0.95.
		if (Utils.IsIphoneX()) {
			RectTransform rt = transform as RectTransform;
			rt.anchorMax = new Vector2(rt.anchorMax.x - 0.05f, rt.anchorMax.y);
		}
	}

	/// <summary>
	/// The category is always recorded. The list is reloaded only while the panel is showing, and
	/// then on the next frame. A hidden panel picks the category up on its next Show.
	/// </summary>
	private void OnMainTabSelected(CheckableButton button, int index) {
		_currentCategory = _mainCategoryTypes[index];
		if (IsShowing()) {
			RunNextFrame(delegate() {
				ApplyObject(_currentCategory);
			});
		}
	}

	private void OnDecorationTabSelected(CheckableButton button, int index) {
		_currentCategory = Shop.DECORATION_CATEGORIES[index];
		// Because slot 2 is overwritten, later lookups through currentCategory and
		// GetMainTabForType return this subcategory for the decorations tab.
		_mainCategoryTypes[2] = _currentCategory; // decorations are in 3rd place always
		if (IsShowing()) {
			RunNextFrame(delegate() {
				ApplyObject(_currentCategory);
			});
		}
	}

	/// <summary>
	/// Reads the array rather than _currentCategory, so on the decorations tab it returns the
	/// chosen subcategory.
	/// </summary>
	public Type currentCategory {
		get {
			return _mainCategoryTypes[_mainTabs.current];
		}
	}

	public Type subcategory {
		get {
			return Shop.DECORATION_CATEGORIES[_decorationTabs.current];
		}
	}

	/// <summary>
	/// Compares against the unmodified Shop.MAIN_CATEGORIES, so it stays true on that tab whichever
	/// subcategory has replaced slot 2.
	/// </summary>
	public bool hasSubcategories {
		get {
			return Shop.MAIN_CATEGORIES[_mainTabs.current].Equals(typeof(Decoration));
		}
	}
	
	protected override bool UpdateSelf() {
		return false;
	}

	protected override bool DismissOnCameraMove() {
		return false;
	}

	/// <summary>
	/// The passed object is ignored: the current category is shown and any previous selection is
	/// cleared.
	/// </summary>
	public override View Show(object obj, Transform parent) {
		_selectedType = null;
		return base.Show(_currentCategory, parent);
	}

	/// <summary>
	/// scroller removes itself the first time it runs. If Show triggers a layout pass, SelectItem
	/// runs then and again through the direct call. Otherwise the direct call runs it once and
	/// unsubscribes it, so the handler never outlives this method.
	/// </summary>
	public Panel ShowAndSelect(Type shopItemType) {
		Action scroller = null;
		scroller = delegate() {
			SelectItem(shopItemType);
			layout.onLayout -= scroller;
		};
		layout.onLayout += scroller;
		DisplayCategory(shopItemType);
		Show(null);
		scroller();
		return this;
	}

	/// <summary>
	/// For a shop that is already open, reloads the matching category at once and then scrolls to
	/// the item.
	/// </summary>
	public Panel Select(Type shopItemType) {
		DisplayCategory(shopItemType);
		ApplyObject(_currentCategory);
		SelectItem(shopItemType);
		return this;
	}

	/// <summary>
	/// The decoration tab is set first so slot 2 holds the right subcategory before the main-tab
	/// lookup. For a type under a decoration subcategory, that lookup then lands on tab 2. For
	/// other types, the sub tab stays as it was and slot 2 is untouched.
	/// </summary>
	private void DisplayCategory(Type itemType) {
		int subTab = GetDecorationTabForType(itemType);
		_decorationTabs.SetCurrent(subTab, false);
		if (Shop.DECORATION_CATEGORIES[subTab].IsAssignableFrom(itemType)) {
			_mainCategoryTypes[2] = Shop.DECORATION_CATEGORIES[subTab]; // decorations are in 3rd place always
		}

		int newTabIndex = GetMainTabForType(itemType);
		_currentCategory = _mainCategoryTypes[newTabIndex];
		_mainTabs.SetCurrent(newTabIndex, false);
	}

	public void SelectItem(Type shopItemType) {
		// After 0.05 s, finds the first list item whose type equals the requested one exactly. A
		// miss gives -1, which is clamped to 0, so the list scrolls to the top.
		Invoke(delegate() {	// IMPORTANT: IE coroutine was too slow
			int index = (layout.adapter as ListAdapter<object>).items
				.IndexOf(item => (item as ShopItem).type.Equals(shopItemType));
			layout.ScrollToPosition(Mathf.Max(0, index), true);
		}, 0.05f);
		// Set right away, so any rows drawn from now on can pulse for this type.
		_selectedType = shopItemType;
	}

	private int GetMainTabForType(Type type) {
		// The first assignable entry wins, so the array order decides which tab is chosen when
		// categories overlap.
		int index = _mainCategoryTypes.IndexOf((t) => t.IsAssignableFrom(type));

		if (index < 0) {
			index = _mainCategoryTypes.Length - 1; // show decorations if type not found
		}

		return index;
	}

	private int GetDecorationTabForType(Type type) {
		int index = -1;

		// Only Decoration subtypes are matched against the subcategories. Every other type falls
		// through to the current tab.
		if (typeof(Decoration).IsAssignableFrom(type)) {
			index = Shop.DECORATION_CATEGORIES.IndexOf((t) => t.IsAssignableFrom(type));
		}

		// in case not found, just don't change an opened tab
		if (index < 0) {
			index = _decorationTabs.current;
		}
		return index;
	}

	// used when another panel is shown above shop
	protected override void ApplyObject(object obj) {
		// The subcategory tab row is shown only on the decorations tab. Badges are recounted each
		// time the list is applied.
		base.ApplyObject(obj);
		_decorationTabs.gameObject.SetActive(hasSubcategories);
		RefreshBadges();
	}

	private void RefreshBadges() {
		// The decorations badge uses the original MAIN_CATEGORIES[2], not the subcategory that
		// replaced it in the local array.
		_buildingsButton.badge = Shop.GetUnlockedCountForType(Shop.MAIN_CATEGORIES[0]).ToString();
		_animalsButton.badge = Shop.GetUnlockedCountForType(Shop.MAIN_CATEGORIES[1]).ToString();
		_decorationsButton.badge = Shop.GetUnlockedCountForType(Shop.MAIN_CATEGORIES[2]).ToString();
		// Tab i is paired with DECORATION_CATEGORIES[i], so the tab order must follow that array.
		for (int i = 0; i < _decorationTabs.buttonCount; ++i) {
			(_decorationTabs.GetButton(i) as BadgedButton).badge = Shop.GetUnlockedCountForType(Shop.DECORATION_CATEGORIES[i]).ToString();
		}
	}

	public override void OnItemClick(ListItem item) {
		base.OnItemClick(item);
		UnlockIfNeeded(item);
	}

	/// <summary>
	/// Unlocks only when CanUnlock allows it, then redraws the row and the badges so the new state
	/// shows at once.
	/// </summary>
	private void UnlockIfNeeded(ListItem item) {
		ShopItem shopItem = (ShopItem) item.tagObject;
		if (shopItem.CanUnlock()) {
			shopItem.Unlock();
			UpdateRow(item);
			RefreshBadges();
		}
	}

	/// <summary>
	/// Uses the same rule as OnCreateRow's unlockOnClose: unlock only if the item can be unlocked
	/// and its type is not held in decoration storage. No row is redrawn here.
	/// </summary>
	private void AutoUnlock(ShopItem shopItem) {
		bool isStored = Storage.decorationsStorage.HasItem(shopItem.type);
		bool unlockOnClose = shopItem.CanUnlock() && !isStored;
		if (unlockOnClose) {
			shopItem.Unlock();
			RefreshBadges();
		}
	}

	protected override void UpdateRow(ListItem item) {
		OnCreateRow(item, item.tagObject);
	}

	/// <summary>
	/// A non-Type object becomes a null category. The product list is sorted in place using
	/// ShopItem.CompareTo.
	/// </summary>
	protected override IEnumerable GetList(object obj) {
		Type category = obj as Type;
		List<ShopItem> products = Shop.GetProducts(category);
		products.Sort(new ShopItemComparer());
		return products;
	}

	/// <summary>
	/// When a reused row is about to show a different item, the item it showed before is
	/// auto-unlocked. Fresh rows have a null tag and are skipped.
	/// </summary>
	protected override void OnBeforePopulate(ListItem item, object forObject) {
		ShopItem prevItem = (ShopItem) item.tagObject;
		if (prevItem != null && prevItem != forObject) {
			AutoUnlock(prevItem);
		}
	}

	/// <summary>
	/// Two flags drive the row: level reached and held in storage. For example, an item whose level
	/// is reached, that cannot be bought and is not stored, gets a plain icon and a drag handler,
	/// but dragging is disabled and the price, padlock and arrow are all hidden.
	/// </summary>
	protected override void OnCreateRow(ListItem row, object forObject) {
		ShopItem shopItem = (ShopItem) forObject;

		bool isStored = Storage.decorationsStorage.HasItem(shopItem.type);
		bool unlockOnClose = shopItem.CanUnlock() && !isStored;
		bool canRemoveLocks = shopItem.ItemLevelReached();
		Image icon = row.GetCachedComponent<Image>("Avatar/Image");

		UIController.DisplaySprite(shopItem.type, icon);

		icon.GetComponent<Shadow>().enabled = canRemoveLocks;

		bool canDrag = shopItem.CanBuy() || isStored;
		if (canRemoveLocks || isStored) {
			icon.material = null;
			row.onDragStartEvent = OnDragStarted;
		} else {
			icon.material = DynamicResources.instance.uiLockedItem;
		}
		row.dragEnabled = canDrag;
		
		Selectable selectable = row.GetComponent<Selectable>();
		// The row takes clicks only when the item is unlocked with instances left, or a stored
		// copy exists.
		selectable.targetGraphic.raycastTarget = shopItem.unlocked && shopItem.hasInstancesToUse || isStored;
		
		ButtonTransitionAnimator animator = icon.GetComponent<ButtonTransitionAnimator>();
		animator.SetPulseEnabled(shopItem.CanUnlock() || _selectedType == shopItem.type);

		Text name = row.GetCachedComponent<Text>("Description/Name");
		name.text = shopItem.name;
		row.GetCachedComponent<Text>("Description/Stored").text = Utils.GetLocalized("Panel.StoredItems", Storage.decorationsStorage.Count(shopItem.type));
		Text price = row.GetCachedComponent<Text>("Description/Price");
		price.text = shopItem.price.count.ToString();
		UIController.DisplaySprite(shopItem.price.type, row.GetCachedComponent<Image>("Description/PriceIcon"));
		
		selectable.interactable = shopItem.hasInstancesToUse;

		row.GetCachedComponent<Text>("Description/Description").text = shopItem.description;

		Text used = row.GetCachedComponent<Text>("Description/Used");
		// Shows used against limit only for types that have an instance limit. The label is also
		// hidden until the item's level is reached.
		if (InstancesLimitManager.HasLimit(shopItem.type)) {
			used.text = Utils.GetLocalized("UI.Used", InstancesLimitManager.GetInstancesUsedFor(shopItem.type), InstancesLimitManager.GetInstancesLimitFor(shopItem.type));
		} else {
			used.text = null;
		}
		row.GetCachedComponent<Text>("Description/UnlockLabel").gameObject.SetActive(false);
		row.GetCachedComponent<Image>("UnlockBadge").gameObject.SetActive(false);

		row.GetCachedComponent<Text>("Description/Name").gameObject.SetActive(true);
		row.GetCachedComponent<Text>("Description/Description").gameObject.SetActive(true);
		row.GetCachedComponent<Text>("Description/Used").gameObject.SetActive(canRemoveLocks);

		// Stored items hide the price because dropping them takes from storage, not from currency.
		bool isPriceVisible = canDrag && !isStored;

		row.GetCachedComponent<Text>("Description/Price").gameObject.SetActive(isPriceVisible);
		row.GetCachedComponent<Image>("Description/PriceIcon").gameObject.SetActive(isPriceVisible);

		row.GetCachedComponent<Text>("Description/Price").gameObject.SetActive(isPriceVisible);
		row.GetCachedComponent<Image>("Description/PriceIcon").gameObject.SetActive(isPriceVisible);

		row.GetCachedComponent<Text>("Description/Stored").gameObject.SetActive(isStored);
		row.GetCachedComponent<Image>("Description/StoredIcon").gameObject.SetActive(isStored);
		
		bool showPadlock = !shopItem.ItemLevelReached() && !isStored;
		
		row.GetCachedComponent<Image>("Status/Padlock").gameObject.SetActive(showPadlock);
		row.GetCachedComponent<Image>("Status/Arrow").gameObject.SetActive(canDrag);
	}

	/// <summary>
	/// Wraps ShopItem.CompareTo so List.Sort can use it.
	/// </summary>
	private class ShopItemComparer : IComparer<ShopItem> {
		public int Compare(ShopItem x, ShopItem y) {
			return x.CompareTo(y);
		}
	}

	/// <summary>
	/// Unlocks before anything else, and remembers the item so that OnDragMapObjectEnd can check
	/// its instance limit. The prefab path is chosen by whether the type is a Building, Decoration
	/// or Animal.
	/// </summary>
	private void OnDragStarted(DragObject dragObject) {
		ListItem item = dragObject as ListItem;
		UnlockIfNeeded(item);

		ShopItem shopItem = item.tagObject as ShopItem;
		_currentItem = shopItem;
		string instancePath = null;

		if (typeof(Building).IsAssignableFrom(shopItem.type)) {
			instancePath = Prefabs.GetBuildingName(shopItem.type);
		}
		else if (typeof(Decoration).IsAssignableFrom(shopItem.type)) {
			instancePath = Prefabs.GetDecoration(shopItem.type);
		}
		else if (typeof(Animal).IsAssignableFrom(shopItem.type)) {
			instancePath = Prefabs.GetAnimalName(shopItem.type.Name);
		}
		
		ObjectPool.GetObjectAsync<GameObject>(instancePath, delegate(GameObject o) {
			MapObject mapObject = o.GetComponent<MapObject>();
			if (mapObject is Building) {
				Building building = mapObject as Building ;
				// Buildings get their level-1 model applied before the drag starts. Other objects
				// are dragged as soon as the pool returns them.
				building.ApplyModel(Prefabs.GetBuildingLevel(building, 1), delegate() {
					DragMapObject(item, mapObject);
				});
			} else {
				DragMapObject(item, mapObject);
			}
		});
	}

	/// <summary>
	/// The drag moves from the list row to the map object under the same pointer. The panel is
	/// hidden and list dragging stays off until OnDragMapObjectEnd.
	/// </summary>
	private void DragMapObject(ListItem fromItem, MapObject o) {
		o.StartDrag(fromItem.trackedPointerId);
		SetHidden(true);

		fromItem.StopDrag();
		(scrollRect as DragObjectList).draggable = false;

		// trying to assign validation func
		if (Storage.decorationsStorage.HasItem(o.GetType())) {
			o.dropVerifier = DropStoredDecoration;
		} else {
			o.dropVerifier = TryBuyingDroppedObject;
		}

		o.onDragEndEvent = OnDragMapObjectEnd;
	}

	// called by object when it is dropped over the map;
	// return true if object is fine for dropping - means user has enough gold, etc
	private DraggableComponent.DropResult TryBuyingDroppedObject(MapObject obj) {
		// On success: currency is spent, events fire, and decorations also log analytics and claim
		// exp. A toast is shown, one instance slot is used, and the price is recomputed for the
		// type's building count plus one before the list is rebuilt.
		System.Type objType = obj.GetType();
		ProductCount price = Shop.GetPrice(objType);
		if (price.CanSpend()) {
			// special hack for gems as Gems.Spend(count) just marks currency as VERIFIED
			if (price.product is Gems) {
				(price.product as Gems).SpendConfirmed(price.count);
			} else {
				price.Spend();
			}
			Events.Trigger(GameEvent.Type.SHOP_ITEM_BOUGHT, obj);
			if (typeof(Decoration).IsAssignableFrom(objType)) {
				Events.Trigger(GameEvent.Type.DECORATION_BOUGHT, obj);
				MyGameAnalytics.LogResourceSpend(price, MyGameAnalytics.RESOURCE_FLOW_WAY.Decoration, objType.ToString());
				((Decoration) obj).ClaimExpForPurchase();
			}
			UIController.ShowProductToast(price.type, price.count, obj.transform.position);

			InstancesLimitManager.Use(objType);

			Shop.UpdateItemPrice(objType, GameController.instance.GetBuildingsCountForType(objType) + 1, Building.GetParameter<int>(objType, Params.PRICE));
			Recreate();
			return DraggableComponent.DropResult.DROPPED;
		} else {
			// If the price cannot be paid, the shop closes after 0.05 s, and the currency shop for
			// the missing product opens after 2 s.
			Invoke(Dismiss, 0.05f);
			UIController.instance.Invoke(delegate() {
				UIController.instance.ShowCurrencyShopPanel(price.product);
			}, 2f);
			return (price.product is Gems) ? DraggableComponent.DropResult.NO_GEMS : DraggableComponent.DropResult.NO_COINS; 
		}
	}

	/// <summary>
	/// Takes one copy of the type from decoration storage and uses an instance slot, with no
	/// payment.
	/// </summary>
	private DraggableComponent.DropResult DropStoredDecoration(MapObject obj) {
		System.Type type = obj.GetType();
		Storage.decorationsStorage.RemoveProduct(type);
		InstancesLimitManager.Use(type);
		Recreate();
		return DraggableComponent.DropResult.DROPPED;
	}

	/// <summary>
	/// Clears the handlers so this map object no longer calls back into the panel, and turns list
	/// dragging back on.
	/// </summary>
	private void OnDragMapObjectEnd(DraggableComponent obj) {
		obj.onDragEndEvent = null;
		((MapObject) obj).dropVerifier = null;

		(scrollRect as DragObjectList).draggable = true;
		
		// The panel comes back after 0.2 s only if the item can still be placed. With no current
		// item or the limit reached, it is dismissed.
		if (_currentItem != null && InstancesLimitManager.CanUse(_currentItem.type)) {
			Invoke(Unhide, 0.2f);
			Recreate();
		} else {
			Invoke(Dismiss, 0.05f);
		}
	}

	private void Unhide() {
		SetHidden(false);
	}
	
	protected override void OnDismiss() {
		// Cancels a pending Unhide so a dismissed panel does not unhide itself, then auto-unlocks
		// the item in each row still in the list.
		CancelInvoke(Unhide);
		foreach (Transform row in listContainer) {
			ShopItem shopItem = row.GetComponentInChildren<ListItem>().tagObject as ShopItem;
			if (shopItem != null) {
				AutoUnlock(shopItem);
			}
		}
		base.OnDismiss();
	}

	protected override string GetRowPrefabName() {
		return Prefabs.UI_SHOP_ITEM;
	}

	public override string GetPathToClosebutton() {
		return "CloseButton";
	}
}

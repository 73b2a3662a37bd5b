/*
 * Lets the player pick a product from a storage and set its quantity and price for a roadside
 * sale. Tab indexes map to silo, barn or fishing storage; ApplyObject lists items with a positive
 * count and preselects the first, or shows the empty text. Picking a product sets quantity to half
 * the stored count and a default price, and plus/minus buttons change quantity and price through
 * clamped setters. PutOnSale hands the item to the callback set by SetCallback, dismisses and
 * clears the item.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SaleCreatorPanel : ListViewPanel
{
	[HideInInspector]
	public Button okButton;
	/// <summary>
	/// Item being built; recreated on every ApplyObject and set to null after PutOnSale, which is
	/// why the plus/minus handlers check for null.
	/// </summary>
	RoadShopItem _item = new RoadShopItem();
	Image _productIcon;
	Text _productCountText;
	Text _priceText;
	Type _currentType;
	Action<RoadShopItem> _callback;
	TabGroup _tabs;
	Transform _controls;
	GameObject _emptyText;

	/// <summary>
	/// A lazy LINQ query, so the row list and FirstOrDefault each walk the storage items again when
	/// enumerated.
	/// </summary>
	IEnumerable<KeyValuePair<Type, int>> _items;

	public SaleCreatorPanel () : base ()
	{
	}

	protected override void Awake ()
	{
		base.Awake ();
		_tabs = GetComponent<TabGroup> ();
		_tabs.onTabChanged = OnTabChanged;
		_controls = transform.Find ("Wrapper/Wrapper/Content/Controls");
		_emptyText = transform.Find ("Wrapper/Wrapper/Content/EmptyText").gameObject;

		Transform productGroup = _controls.Find ("Product");
		_productIcon = productGroup.GetComponentInChildren<Image> ();
		_productCountText = productGroup.GetComponentInChildren<Text> ();

		Transform priceGroup = _controls.Find ("Price/Text");
		_priceText = priceGroup.GetComponent<Text> ();

		// Button deltas are added to the current quantity and the setter clamps the result.
		Action<int> onProductQuantityChange = delegate(int amount) {
			if (_item != null) 
				SetProductQuantity(_item.quantity + amount);
		};

		Action<int> onPriceChange = delegate(int amount) {
			if (_item != null) 
				SetPrice(_item.price + amount);
		};
		
		SetupPlusMinus (_controls.Find ("ProductInput"), onProductQuantityChange);
		SetupPlusMinus (_controls.Find ("PriceInput"), onPriceChange);

		okButton = _controls.Find ("SaleButton").GetComponent<Button> ();
		okButton.onClick.SetListener (PutOnSale);


		_emptyText.GetComponent<Text>().text = Utils.GetLocalized ("Panel.SaleCreator.Empty");
	}

	void OnTabChanged (CheckableButton button, int index)
    {
		// A tab switch rebuilds everything for that storage, including a fresh item.
		ApplyObject (GetStorageForIndex(index));
	}

	protected override void ApplyObject (object obj)
	{
		SetTitle (Utils.GetLocalized("Panel.SaleCreator.Title"));

		_item = new RoadShopItem ();

		Storage storage;
		if (obj == null) {
			// A null obj means the storage of the currently selected tab.
			storage = GetStorageForIndex(_tabs.current);
		} else {
			storage = obj as Storage;
		}

		_items = storage.GetItems ().Where (pair => pair.Value > 0);

		KeyValuePair<Type, int> first = _items.FirstOrDefault ();
		// With no item counted above zero, FirstOrDefault yields a default pair whose Key is null,
		// which is how an empty storage is detected.
		if (first.Key == null) {
			_controls.gameObject.SetActive(false);
			_emptyText.SetActive(true);
		} else {
			_emptyText.SetActive(false);
			_controls.gameObject.SetActive (true);
			ChangeCurrentType (first.Key, first.Value);
		}

		base.ApplyObject (obj);
	}

	public SaleCreatorPanel SetCallback (Action<RoadShopItem> callback)
	{
		_callback = callback;
		return this;
	}

	void SetupPlusMinus (Transform container, Action<int> callback)
	{
		TouchInputButton button = container.Find ("Minus").GetComponent<TouchInputButton> ();
		button.onClick.RemoveAllListeners ();
		// Minus sends the negated sequential value and Plus the positive one, both truncated to
		// int, into the same callback.
		button.onSequentialInput = (value) => callback.Invoke ((int)-value);

		button = container.Find ("Plus").GetComponent<TouchInputButton> ();
		button.onClick.RemoveAllListeners ();
		button.onSequentialInput = (value) => callback.Invoke ((int)value);
	}

	#region implemented abstract members of ListViewPanel

	protected override IEnumerable GetList (object obj)
	{
		return _items;
	}

	protected override string GetRowPrefabName ()
	{
		return Prefabs.UI_STORAGE_LIST_ITEM;
	}

    protected override void OnCreateRow (ListItem row, object forObject)
	{
		UpdateRow (row);
	}

	protected override void UpdateRow (ListItem item)
	{
		KeyValuePair<Type, int> pair = ((KeyValuePair<Type, int>) item.tagObject);

        UIController.DisplaySprite(pair.Key, item.GetCachedComponent<Image>("Avatar"));
		item.GetCachedComponent<Text> ("Count").text = pair.Value.ToString ();

		item.onTooltip = (li) => Tooltip.Show(li.tooltipAnchor, Product.GetName(pair.Key), Product.GetDescription(pair.Key), null);
	}

	public override void OnItemClick (ListItem item)
	{
		KeyValuePair<Type, int> pair = ((KeyValuePair<Type, int>) item.tagObject);
		ChangeCurrentType (pair.Key, pair.Value);
	}

	#endregion

	public void ChangeCurrentType (Type type, int countInStorage)
    {
		_currentType = type;
		Product product = Product.FromType<Product> (type);
		_item.type = type.Name;
		_item.requiredLevel = product.GetMinLevel ();

        UIController.DisplaySprite(type, _productIcon);
		// Half the stored count, then clamped: 7 in storage gives 3, and 1 in storage gives 0,
		// which becomes 1.
		SetProductQuantity (countInStorage / 2);
		SetDefaultPrice ();
	}

    /// <summary>
    /// Sets item quantity. Quantity value will be clamped between 1 and maximum 10 or less 
    /// depending on storage items quantity. Also sets default or maximum item price.
    /// </summary>
    /// <param name="quantity">Item quantity value to be set.</param>
    /// <param name="maxPrice">If set to <c>true</c> maximum item price will be set.</param>
	public void SetProductQuantity (int quantity, bool maxPrice = false)
	{		
		// The upper bound is the smaller of 10 and the stored count: with 25 stored, a quantity of
		// 12 becomes 10.
		quantity = Mathf.Clamp (quantity, 1, Mathf.Min(10, Storage.GetCount(_currentType)));
		_item.quantity = quantity;
		_productCountText.text = quantity.ToString ();

		if (maxPrice) {
			SetPrice (Product.GetSellPrice (_currentType) * quantity);
		} else {
			// Without maxPrice every quantity change resets the price to the default, dropping any
			// manual price change.
			SetDefaultPrice ();
		}
	}

	void SetPrice (int price)
	{		
		// The price stays between 1 and sell price times quantity: with sell price 10 and quantity
		// 3, that is 1 to 30.
		price = Mathf.Clamp (price, 1, Product.GetSellPrice(_currentType) * _item.quantity);
		_item.price = price;
		_priceText.text = price.ToString ();
	}

    /// <summary>
    /// Sets default item price.
    /// Default item price is equal half of sell price of current item multiplied by item quantity.
    /// </summary>
	void SetDefaultPrice ()
	{
		// Integer division rounds down: sell price 5 with quantity 3 gives 15 / 2 = 7.
		SetPrice (Product.GetSellPrice(_currentType) * _item.quantity / 2);
	}

    /// <summary>
    /// Puts current item on sale and dismisses sale creator panel. 
    /// </summary>
	void PutOnSale ()
	{		
		// Requires a product picked through ChangeCurrentType, which assigns the type.
		if (_item != null && _item.type != null)
        {
			_item.isCover = true;
			// The callback must have been set with SetCallback before a sale is put up.
			_callback.Invoke (_item);

			Dismiss ();
			// With the item null, further button taps do nothing until the next ApplyObject.
			_item = null;
		}
	}

	Storage GetStorageForIndex (int index)
	{
		// Index 1 is the barn, 2 the fishing storage, and any other index, 0 included, the silo.
		switch (index) {
		case 1:
			return Storage.barn;
		case 2:
			return Storage.fishingStorage;
		default:
			return Storage.silo;
		}
	}
}

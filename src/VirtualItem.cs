using UnityEngine.Purchasing;

using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * Describes a purchasable item: its id, the product counts it grants,
 * its price and its display data.
 */
public class VirtualItem
{
	private string _id;
	private ProductType _productType;
	private List<ProductCount> _items;
	private bool _unlocksVIP;
	
	private string _title;
	private string _description;
	
	private string _priceLocalized = "$0.03";
	private float _price;
	
	private string _baseItemID;

	public VirtualItem(string id, ProductCount item)
	{
		_id = id;
		_items = new List<ProductCount> { item };
		_productType = ProductType.Consumable;
	}

	public VirtualItem(string id, List<ProductCount> items, ProductType productType = ProductType.Consumable)
	{
		_id = id;
		// The caller's list is kept by reference and sorted in place, so its order changes too.
		_items = items;
		// The sort order decides which entry is _items[0], which is what currency and amount read.
		_items.Sort((ProductCount pc1, ProductCount pc2) => pc1.CompareTo(pc2)); 
		_productType = productType;
	}

	public VirtualItem SetBaseItemID(string baseItemID)
	{
		_baseItemID = baseItemID;
		// Returns this so the call can be chained after construction.
		return this;
	}
	
	public void SetPrice(float price, string priceLocalized)
	{
		_price = price;
		_priceLocalized = priceLocalized;
	}

	public void SetTitle(string title) { _title = title; }
	public void SetDescription(string description) { _description = description; }

	public void SetUnlocksVIP(bool unlocksVIP) { _unlocksVIP = unlocksVIP; }
	
	// important: does not do anything to the VirtualItem's ID! the
	// caller must do this, if necessary. 
	public void UpdateItemsList(string promoID)
	{
		// Unlike the list constructor, this replacement list is not sorted.
		_items = GameController.store.GetItemsForPromoId(promoID);
	}
	
	public string id { get { return _id; } }
	
	// the currency is taken from the first item; all items are assumed to share it.
	public Currency currency { get { return StoreInventory.GetCurrencyForProduct(_items[0].product); } }

	/// <summary>
	/// This is the count of the first item after sorting; an empty list throws.
	/// </summary>
	public int amount { get { return _items[0].count; } }
	
	public string description { get { return _description; } }
		
	public float price { get { return _price; } }
	
	public string priceLocalized { get { return _priceLocalized; } }
	public string title { get { return _title; } }
	
	public bool unlocksVIP { get { return _unlocksVIP; } }
	
	public string baseItemID { get { return _baseItemID; } }

	public ProductType productType { get { return _productType; } }
	public List<ProductCount> items { get { return _items; } }

}

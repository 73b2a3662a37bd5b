/*
 * Lists the contents of the active time-limited discount as icon-and-count slots. Awake hides
 * every slot, and ApplyObject reveals one image and one text per item in order, so the prefab
 * needs at least as many slots as the discount has items.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

/* Represents the view for special offers */
public class SpecialPackItemsView : View
{
	private Image[] _itemsImages;
	private Text[] _itemsCounts;

	private IAPDiscount _discount;

	public void Awake()
	{
		_itemsImages = transform.Find("Items").GetComponentsInChildren<Image>();
		_itemsCounts = transform.Find("Items").GetComponentsInChildren<Text>();

		Utils.ForEach(_itemsImages, (Image img) => img.gameObject.SetActive(false));
		Utils.ForEach(_itemsCounts, (Text itm) => itm.gameObject.SetActive(false));
	}

	protected override void ApplyObject(System.Object obj)
	{
		_discount = GameController.timeLimitedOffersManager.activeDiscount;
		
		// Index i addresses both arrays, pairing the i-th image with the i-th count label.
		for (int i=0; i<_discount.item.items.Count; i++)
		{
			ProductCount item = _discount.item.items[i];
			
			_itemsImages[i].gameObject.SetActive(true);
			_itemsCounts[i].gameObject.SetActive(true);

			if (typeof(TreasureChestProduct).IsAssignableFrom(item.product.GetType()))
			{
				UIController.DisplaySprite(((TreasureChestProduct)item.product).GetChestType().ToString(), _itemsImages[i]);
			}
			else
			{
				UIController.DisplaySprite(item.product.GetType(), _itemsImages[i]);
				// Only products that are neither chests nor special get a Shadow;
				// GetOrAddComponent means a reused slot does not get a second one.
				if (!typeof(SpecialProduct).IsAssignableFrom(item.product.GetType()))
				{
					Utils.GetOrAddComponent<Shadow>(_itemsImages[i].gameObject);
				}
			}
			_itemsCounts[i].text = string.Format("x {0}", item.count);
		}
	}
}

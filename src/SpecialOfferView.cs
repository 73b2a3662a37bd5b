/*
 * Shows the store's coins and tools promos as two buttons and buys one when it is pressed. Awake
 * fills each button's name, description and price labels from GameController.store. ApplyObject
 * then takes the hosting Panel, sets its title and binds the clicks. A successful purchase
 * dismisses that panel.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

/* Represents the view for special offers */
public class SpecialOfferView : View
{
	private Button _coinsPromoButton;
	private Button _toolsPromoButton;

	/// <summary>
	/// Static, so all instances share it, and a purchase dismisses whichever panel was applied
	/// last.
	/// </summary>
	private static Panel _parent;

	public void Awake()
	{
		_coinsPromoButton = transform.Find("CoinsPromoButton").GetComponent<Button>();
		_toolsPromoButton = transform.Find("ToolsPromoButton").GetComponent<Button>();
		
		StoreInventory.InternalPromo coinsPromo = GameController.store.coinsPromo;
		StoreInventory.InternalPromo toolsPromo = GameController.store.toolsPromo;
		
		//Initialize buttons texts and data
		_coinsPromoButton.transform.Find("Amount").GetComponent<Text>().text = coinsPromo.GetName();
		_toolsPromoButton.transform.Find("Amount").GetComponent<Text>().text = toolsPromo.GetName();
		
		_coinsPromoButton.transform.Find("Image/Text").GetComponent<Text>().text = coinsPromo.description;
		_toolsPromoButton.transform.Find("Image/Text").GetComponent<Text>().text = toolsPromo.description;

		_coinsPromoButton.transform.Find("Price/Text").GetComponent<Text>().text = coinsPromo.price.count.ToString();
		_toolsPromoButton.transform.Find("Price/Text").GetComponent<Text>().text = toolsPromo.price.count.ToString();
	}

	protected override void ApplyObject(System.Object obj)
	{
		_parent = (Panel)obj;
		_parent.SetTitle(Utils.GetLocalized("UI.Bargain"));

		Utils.SetListener(_coinsPromoButton.onClick, () => BuyItemAndClose(GameController.store.coinsPromo));
		Utils.SetListener(_toolsPromoButton.onClick, () => BuyItemAndClose(GameController.store.toolsPromo));
	}

	//Buys the promo and closes the panel when the purchase succeeds
	private void BuyItemAndClose(StoreInventory.InternalPromo promo)
	{
		// When the purchase fails, the panel stays open.
		bool success = promo.BuyItem();
		if (success)
		{
			_parent.Dismiss();
		}
	}
}

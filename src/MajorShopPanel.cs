/*
 * A panel with a single buy button that trades coins for one land deed. ApplyObject must run
 * before a purchase, because it sets the coin price, taken from the deed's sell price, that
 * BuyLandDeed spends. The button label, the description and the iPhone X layout are set once in
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MajorShopPanel : Panel
{
	private Button _buyButton;
	private Text _priceText;
	private ProductCount _price;
	private Text _description;

	protected override void Awake()
	{
		base.Awake();

		_buyButton = transform.Find("Wrapper/Content/BuyButton").GetComponent<Button>();
		_priceText = _buyButton.transform.Find("Price/Text").GetComponent<Text>();
		Utils.SetListener(_buyButton.onClick, BuyLandDeed);
		_buyButton.transform.Find("Text").GetComponent<Text>().text = Utils.GetLocalized("UI.Buy");

		_description = transform.Find("Wrapper/Content/Description").GetComponent<Text>();
		_description.text = Utils.GetLocalized("Panel.MajorShop.Description");

		if (Utils.IsIphoneX()) {
			RectTransform rt = transform as RectTransform;
			// On iPhone X the panel's right anchor is pulled in by 0.05 of the parent's width.
			rt.anchorMax = new Vector2(rt.anchorMax.x - 0.05f, rt.anchorMax.y);
		}
	}

	private void BuyLandDeed()
	{
		ProductCount landDeed = new ProductCount(new LandDeed(), 1);
		// Storage space is checked before spending, so coins are not taken for a deed that cannot
		// be stored.
		if (landDeed.CanCollect()) {
			// The deed is collected only if spending the coins succeeds.
			if (_price.Spend()) {
				landDeed.CollectAndAnimate();
			}
		} else {
			UIController.instance.ShowStorageFullAlert(landDeed);
		}
	}

	protected override void ApplyObject(object obj)
	{
		_price = new ProductCount(new Coins(), new LandDeed().GetSellPrice());
		_priceText.text = _price.count.ToString();
	}

}

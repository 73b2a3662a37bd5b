/*
 * Floating panel for a fishing sector that is for sale. It builds its content from a pooled
 * prefab, shows the obstacle's price with icon and quantity, and shows either a buy button or a
 * check mark depending on whether that price can be spent. The buy button does not spend anything;
 * it opens the shop of the building registered as "Tutorial".
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FishingSectorLockPanel : ObstaclePanel
{
	Button _buyButton;

	GameObject _check;

	protected override Transform CreateContentView()
	{
		Transform transform = ObjectPool.GetObject<GameObject>(GetPrefab()).transform;
		this._title = transform.Find("Name").GetComponentInChildren<Text>();
		this._productCount = transform.Find("Info/Product").GetComponentInChildren<Text>();
		this._productIcon = transform.Find("Info/Product").GetComponentInChildren<Image>();
		this._buyButton = transform.Find("BuyButton").GetComponent<Button>();
		Utils.SetListener(this._buyButton.onClick, new UnityEngine.Events.UnityAction(this.OnBuyClick));
		this._check = transform.Find("Check").gameObject;
		return transform;
	}

	void OnBuyClick()
	{
		MajorHouse majorHouse = Town.GetBuilding("Tutorial") as MajorHouse;
		majorHouse.OpenShop();
	}

	protected override string GetPrefab()
	{
		return "Prefabs/UI/Floating/FishingSectorLockPanelContent";
	}

	protected override void ApplyObject(object obj)
	{
		base.ApplyObject(obj);
		this.SetTitle(Utils.GetLocalized("Panel.AreaForSale.Title"));
		ProductCount price = this._obstacle.GetPrice();
		UIController.DisplaySprite(price.type, this._productIcon);
		Ingredient.FormatQuantity(price, this._productCount);
		// The two states are exclusive: if the price can be spent the check shows, otherwise the
		// buy button shows.
		this._buyButton.gameObject.SetActive(!price.CanSpend());
		this._check.SetActive(price.CanSpend());
	}

    protected override bool IsPointerOnFocusedObject(Vector3 location)
    {
        // Pointer focus counts only inside the screen rect of the default drop target.
        return _defaultDropTarget.GetScreenRect(null).Contains(location);
    }
}

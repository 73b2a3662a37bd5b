/*
 * Floating panel for an area for sale. It shows the price and a buy button that opens the shop of
 * the Tutorial building. Once the price can be spent, a check mark replaces the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class AreaForSalePanel : ObstaclePanel {
	private Button _buyButton;
	private GameObject _check;

	protected override Transform CreateContentView() {
		// The pooled prefab must contain the child paths Name, Info/Product, BuyButton and Check,
		// or these lookups fail.
		Transform obj = ObjectPool.GetObject<GameObject>(GetPrefab()).transform;
		_title = obj.Find("Name").GetComponentInChildren<Text>();
		_productCount = obj.Find("Info/Product").GetComponentInChildren<Text>();
		_productIcon = obj.Find("Info/Product").GetComponentInChildren<Image>();
		_buyButton = obj.Find("BuyButton").GetComponent<Button>();
        _buyButton.onClick.SetListener(OnBuyClick);
		_check = obj.Find("Check").gameObject;
		return obj;
	}

	private void OnBuyClick() {
		(Town.GetBuilding("Tutorial") as MajorHouse).OpenShop();
	}

	protected override string GetPrefab() {
		return "Prefabs/UI/Floating/AreaForSalePanelContent";
	}

	protected override void ApplyObject(object obj) {
		base.ApplyObject(obj);
		// The base call has already stored _obstacle, which the price lookup below reads.
		SetTitle(Utils.GetLocalized("Panel.AreaForSale.Title"));
		ProductCount price = _obstacle.GetPrice();
		UIController.DisplaySprite(price.type, _productIcon);
		Ingredient.FormatQuantity(price, _productCount);
		_buyButton.gameObject.SetActive(!price.CanSpend());
		_check.SetActive(price.CanSpend());
	}
	/// <summary>
	/// Only the drop target rect counts, replacing the base panel's pointer test.
	/// </summary>
	protected override bool IsPointerOnFocusedObject(Vector3 location) {
        return Utils.GetScreenRect(_defaultDropTarget).Contains(location);
	}
}

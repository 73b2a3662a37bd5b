/*
 * A product shop panel shared by PetPatronHouse and HipsterHouse. ApplyObject stores whichever
 * house was passed, and GetList asks that house for its products. Each row shows the product
 * image, a price or unlock hint, and a buy button. While a prioritized PetPatron quest whose first
 * task is PRODUCT_COLLECTED exists, any unlocked product the player has none of is free. BuyItem
 * checks the unlock state and storage space, then gives the item either free or for coins.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;

public class PetShopPanel : ListViewPanel
{
	private PetPatronHouse _petPatronHouse;
	private HipsterHouse _hipsterHouse;
	private bool	_itemsForFree; 
	protected override void Awake()
	{
		base.Awake();
		Utils.MakeIphoneXCompatible(transform as RectTransform);
	}

	protected override void ApplyObject(object obj)
	{
		SetTitle(Utils.GetLocalized("Panel.PetShop.Title"));

		// Computed once per ApplyObject, so the free state shown on rows stays fixed until the
		// panel is applied again.
		_itemsForFree = GameController.dailyQuests.quests.Any(AreItemsForFree);
		_petPatronHouse = obj as PetPatronHouse;
		_hipsterHouse = obj as HipsterHouse;
		base.ApplyObject(obj);
	}

	bool AreItemsForFree( Quest quest ) {
		return  quest.isPrioritized && 
				quest.categoryName.Equals("PetPatron") && 
				quest.tasks[0].action == GameEvent.Type.PRODUCT_COLLECTED;
	} 
	protected override IEnumerable GetList(object obj)
	{
		// The hipster list is used only when no pet patron house was given; otherwise the pet
		// patron list is returned.
		if (_petPatronHouse == null && _hipsterHouse != null) {
			return _hipsterHouse.GetProductsForSale();
		}
		return _petPatronHouse.GetProductsForSale();
	}

	protected override string GetRowPrefabName()
	{
		return "Prefabs/UI/ProductShop/ProductShopItem";
	}

	protected override void OnCreateRow(ListItem row, object forObject)
	{
		OnUpdateItemRow(row);
	}

	private void OnUpdateItemRow(ListItem item)
	{
		Product product = item.tagObject as Product;
		Image avatarImage = item.GetCachedComponent<Image>("Avatar/Image");

		UIController.DisplaySprite(product.GetType(), avatarImage);

		// An item is free only while the flag is set and stock of that product is zero, so after
		// one free copy is collected the product is priced normally.
		bool freeItem = _itemsForFree && Storage.GetCount(product.GetType()) == 0;
		bool unlocked = product.IsUnlocked();
		Button buyBtn = item.GetCachedComponent<Button>("Description");
		// Old listeners are cleared because this method reruns on the same row after a free
		// purchase.
		buyBtn.onClick.RemoveAllListeners();
		buyBtn.onClick.AddListener(()=>{BuyItem(item);});
		buyBtn.interactable = unlocked;
		buyBtn.transform.Find("PriceIcon").GetComponent<Button>().interactable = unlocked;

		Color col = avatarImage.color;
		// Locked products are dimmed to 30% opacity.
		col.a = unlocked ? 1 : 0.3f;
		avatarImage.color = col;

		Text price = item.GetCachedComponent<Text>("Description/Price");
		item.dragEnabled = false;
		if (unlocked) {
			if(freeItem){
				price.text = Utils.GetLocalized("UI.Free");
			} else {
				price.text = product.GetSellPrice().ToString();
			}
			item.onTooltip = (ListItem li)=>{
			    Tooltip.Show(avatarImage.transform as RectTransform, product.GetName(), product.GetDescription(), null, product.GetType());};

		} else {
			item.onTooltip = (ListItem li)=>{
				Tooltip.Show(avatarImage.transform as RectTransform, product.GetName(), string.Format(Utils.GetLocalized("UI.UnlocksAtLevel"), product.GetMinLevel()));
			};
			price.text = "-";
		}
	}


	private void BuyItem(ListItem item)
	{
		item.CancelTooltip();

		Product product = item.tagObject as Product;
		if (!product.IsUnlocked()) {
			return;
		}

		ProductCount itemCount = new ProductCount(product, 1);
		if (!itemCount.CanCollect()) {
			UIController.instance.ShowStorageFullAlert(itemCount);
			return;
		}

		ProductCount coins = new ProductCount(new Coins(), product.GetSellPrice());
		// The free state is re-evaluated at purchase time because stock may have changed since the
		// row was drawn.
		bool freeItem = _itemsForFree && Storage.GetCount(product.GetType()) == 0;
		// The short-circuit skips Spend for free items, so coins are taken only for paid ones.
		if (freeItem || coins.Spend()) {
			if(freeItem) {
				SoundManager.instance.Play("pickup");
			}else {
				 MyGameAnalytics.LogResourceSpend(coins, MyGameAnalytics.RESOURCE_FLOW_WAY.PetFeed, product.ToString());
			}
			if(freeItem){
				// awake storage so it can process quest immediately;
				Storage.ForType(itemCount.type).AwakeForceMode();
			}

			itemCount.CollectAndAnimate();
			// After a free item the row is redrawn so its price switches from free to the coin
			// price.
			if(freeItem) OnUpdateItemRow(item);
		}
	}

	/// <summary>
	/// Intentionally empty; this panel redraws rows through OnUpdateItemRow instead.
	/// </summary>
	protected override void UpdateRow(ListItem item)
	{
		

	}

}

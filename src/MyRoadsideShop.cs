using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class MyRoadsideShop : RoadsideShop {
	private int _startBoxCount;
	private int _maxBoxCount;
	/// <summary>
	/// Overwritten from params and again by GetNextShoppingBoxPrice.
	/// </summary>
	private int _nextBoxPrice = 2;
	private ProductCount _removePrice = new ProductCount(new Gems(), 2);
	private DateTime _nextRefresh = DateTime.MaxValue;
	private Action<RoadShopItem, Action<RoadShopItem>> _sellMethod;
	private Action<RoadShopItem, Action<bool>> _completeMethod;

	protected override void Awake() {
		base.Awake();

		// The default sell and cancel methods bind to Backend.instance, so they are set only once
		// it exists.
		RunWhen(() => {
			OverrideSellMethod(null);
			OverrideCompleteMethod(null);
		}, () => Backend.instance != null, 0);
	}

	protected override void InitRemoteProperties() {
		_startBoxCount = Params.GetGeneralGameParam<int>("ROADSIDE_SHOP_START_BOX_COUNT");
		_maxBoxCount = Params.GetGeneralGameParam<int>("ROADSIDE_SHOP_MAX_BOX_COUNT");
		_nextBoxPrice = ProductCount.FromParams(Params.GetGeneralGameParam<Dictionary<string, object>>("ROADSIDE_SHOP_BOX_PRICE")).count;
		_removePrice = ProductCount.FromParams(Params.GetGeneralGameParam<Dictionary<string, object>>("ROADSIDE_SHOP_ITEM_REMOVE_PRICE"));
		// A stored size smaller than the start count is raised to it, so the shop never shows
		// fewer boxes than the starting number.
		shopInfo.size = Mathf.Max(shopInfo.size, _startBoxCount);
	}

	protected override void OnInitialize() {
		shopInfo.player = GameController.playerManager.player;
	}

	protected void OnEnable() {
		InvokeRefreshDelayed();
	}

	protected override void OnDisable() {
		CancelInvoke(FetchItems);
		base.OnDisable();
	}

	public override void OnBackendAvailable() {
		base.OnBackendAvailable();
		InvokeRefreshDelayed();
	}

	public override void OnBackendUnreachable() {
		base.OnBackendUnreachable();
		CancelInvoke(FetchItems);
	}

	private void InvokeRefreshDelayed() {
		// activeSelf is false when shop is being initialized for the first time
		// using stored state ( while closing ), so check it before invoking
		if (Utils.NO_GOOGLE_API && gameObject.activeSelf && this.boxes.Count > 0) {
			Invoke(FetchItems, (float)_timeToNextRefresh.TotalSeconds);
		}
	}

	public void OverrideSellMethod(Action<RoadShopItem, Action<RoadShopItem>> method) {
		if (method == null) {
			_sellMethod = Backend.instance.Sell;
		} else {
			_sellMethod = method;
		}
	}

	public void OverrideCompleteMethod(Action<RoadShopItem, Action<bool>> method) {
		if (method == null) {
			_completeMethod = Backend.instance.CancelSale;
		} else {
			_completeMethod = method;
		}
	}

	protected override List<ShopBox> CreateBoxes(int count) {
		List<ShopBox> boxes = base.CreateBoxes(count);

		// Adds a trailing extender slot for buying more boxes only while below the maximum; at the
		// maximum the list holds real boxes only.
		if (boxes.Count < _maxBoxCount) {
			ShopBox extender = new ShopBox();
			extender.isExtender = true;
			boxes.Add(extender);
		}

		return boxes;
	}

	protected override void OnSalesFetched(List<ShopBox> boxes) {
		// Compares against the previous boxes before base.OnSalesFetched replaces them.
		OnBoxesUpdated(this.boxes, boxes, false);
		base.OnSalesFetched(boxes);
		// Uses Utils.CurrentTime, the same clock as _timeToNextRefresh.
		_nextRefresh = Utils.CurrentTime().AddMinutes(10); // 10 min refresh
		InvokeRefreshDelayed();
	}

	private void OnBoxesUpdated(List<ShopBox> oldBoxes, List<ShopBox> newBoxes, bool isLocalState) {
		// If shop was unsold but it's sold after reading it, notify player
		// We don't ignore local state reads here since if item is already sold
		// when we deserialize the state, it means it's been sold while player was away
		if(newBoxes.Any(b => !b.isEmpty && b.item.isSold) && !Panel.IsShowing<RoadsideShopPanel>()) {
			ShowNotification();
			SoundManager.instance.PlayNotification();
			if (GameController.isInitialGameLoad) {
				CameraController.instance.SetLookAt(transform.position);
			}
		}
	}

	public bool CanBuyAnotherShoppingBox() {
		return shopInfo.size < _maxBoxCount;
	}

	/// <summary>
	/// Counts the extender too; for example with 3 start boxes and 4 boxes listed (3 plus extender)
	/// the price is (4 - 3) * 2 = 2.
	/// </summary>
	public int GetNextShoppingBoxPrice() {
		int sizeIncrement = boxes.Count - _startBoxCount;
		int price = sizeIncrement * 2;
		if (price != _nextBoxPrice) _nextBoxPrice = price;
		return _nextBoxPrice;
	}

	public ProductCount GetCancelPrice() {
		return _removePrice;
	}

	/// <summary>
	/// The price is confirmed only after the backend answers, whatever the result.
	/// </summary>
	public void BuyAnotherShoppingBox(ProductCount price) {
		ShopBox nextBox = new ShopBox();

		// Check if there are no permanent boxes left
		if (shopInfo.size >= _maxBoxCount - 1) {
			// Replace last box with the purchased box
			boxes[_maxBoxCount-1] = nextBox;
		} else {
			// Insert new box before the extender enty in the list
			boxes.Insert(boxes.Count - 1, nextBox);
		}

		shopInfo.size++;

		// Make sure UI knows about the changes
		NotifyDataUpdated();
		Events.Trigger(GameEvent.Type.ROADSHOP_SHOP_UPGRADED, this);

		// Upload the new shop size to backend
		Backend.instance.UpgradeShop(shopInfo, (bool result) => {
			// Confirm the price once backend responds
			if (price is ConfirmableProductCount) {
				(price as ConfirmableProductCount).Confirm();
			}
		});
	}

	public void Sell(RoadShopItem item) {
		// Make a confirmable price which will reward player on success
		ConfirmableProductCount pc = new ConfirmableProductCount(item.GetProductType(), item.quantity);
		// Takes the goods now, and Confirm in the backend callback settles the payment; if the
		// backend never answers, nothing is confirmed.
		pc.Spend();

		// Update UI until backend responds
		int oldIndex = item.boxIndex;
		if (!GameController.playerManager.CanReportScores()) {
			item.requiredLevel = 0;
		}
		UpdateBox(oldIndex, item);

		// Send to backend
		_sellMethod(item, (RoadShopItem updated) => {
			// On update, confirm price to give reward to player
			pc.Confirm();

			// And update UI with updated item
			UpdateBox(oldIndex, updated);

			Events.Trigger(GameEvent.Type.ROADSHOP_SALE_CREATED, updated);
		});
	}

	public void CompleteSale(RoadShopItem item) {
		// NOTE: WE INTENTIONALLY RAISE THIS EVENT BEFORE REWARDING THE ITEM TO INCREASE ITS PRIORITIES
		Events.Trigger(GameEvent.Type.ROADSHOP_ITEM_REWARD_COLLECTED, item);

		// Remove this box immediately
		UpdateBox(item.boxIndex, null);

		// Remove backend state
		_completeMethod(item, (bool b) => {
			NotifyDataUpdated();
		});
	}

	public bool CancelSale(RoadShopItem item) {
		// Get enough gems?
		if (_removePrice.Spend()) {
			RestoreItem(item);
			UpdateBox(item.boxIndex, null);

			// Sell item is being canceled, no need to keep backend state for it
			if (!GameController.playerManager.player.IsValid()) {
				Debug.LogErrorFormat("[Player] Invalid player object when cancelling sale!\n{0}", GameController.playerManager.player);
			}
			Backend.instance.CancelSale(item, (bool result) => {
				NotifyDataUpdated();
			});
			return true;
		}

		return false;
	}

	private void RestoreItem(RoadShopItem item) {
		// Create a product count wrapper for the item being sold
		ProductCount pc = new ProductCount(Product.FromName<Product>(item.type), item.quantity);

		// Awake referenced storage for forced restore mode
		Storage.ForType(pc.type).AwakeForceMode();

		// Restore the item from shop
		pc.CollectAndAnimate();
	}

	public override bool OnClick(PointerEventData eventData) {
		RemoveNotification();
		return base.OnClick(eventData);
	}

	protected override void OnItemSold(ShopBox box) {
		if (!Panel.IsShowing<RoadsideShopPanel>()) {
			ShowNotification();
			SoundManager.instance.PlayNotification();
		}
	}

	/// <summary>
	/// Zero once the refresh time has passed; since _nextRefresh starts at DateTime.MaxValue, it is
	/// very large until the first fetch.
	/// </summary>
	private TimeSpan _timeToNextRefresh {
		get {
			DateTime now = Utils.CurrentTime();
			if (now >= _nextRefresh) return TimeSpan.Zero;
			return _nextRefresh - now;
		}
	}
}

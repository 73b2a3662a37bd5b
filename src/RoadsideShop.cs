using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Common shop logic: fetches sales into boxes, listens for backend sale events for its owner, and
/// notifies the UI through onUpdate.
/// </summary>
public abstract class RoadsideShop : NetworkComponent {
	private Action<Action<List<ShopBox>>> _salesFetcher;
	private Action<Player, RoadShopItem, Action<bool>> _purchaseMethod;
	private Action _initializerCallback;
	private bool _initialized;

	// ROADSIDE SHOP UI REFRESHES WHENEVER AN ACTION IS TAKEN ON THIS SHOP
	public virtual event Action<RoadsideShop> onUpdate = delegate { };

	protected List<ShopBox> boxes = new List<ShopBox>();
	protected RoadsideShopInfo shopInfo = new RoadsideShopInfo();

	protected override void Awake() {
		base.Awake();

		_salesFetcher = new Action<Action<List<ShopBox>>>(FetchFromBackend);
		ApplyStaticShadow(transform.Find("Shadow"));

		RunWhen(() => {
			// Wait until Backend is initialized
			_purchaseMethod = DefaultPurchaseMethod();
		}, () => Backend.instance != null, 0);
	}

	public void Initialize(Action callback) {
		PlayerManager playerManager = GameController.playerManager;

		if (IsUnlocked() && playerManager.isInitialized) {
			// Cache current owner for safety since it might get overridden
			Player owner = playerManager.currentPlayer;

			if (Utils.DEBUG_MODE) Debug.Log("Initializing roadside shop");

			OnInitialize();
			// Unregisters first so that OnSalesFetched does not register the event handler a
			// second time.
			Unlink();
			_initialized = false;
			_initializerCallback = callback;

			bool isMe = playerManager.IsMe(owner);

			// The player's own shop that already has boxes is reused without a network call; other
			// shops are always refetched.
			if (!isMe || boxes.Count == 0) {
				// Shop info is requested for the player's own shop or when no owner is known;
				// otherwise the existing info is used to list sales.
				if (isMe || shopInfo.player == null) {
					Backend.instance.GetShop(owner, delegate (RoadsideShopInfo shop) {
						shopInfo = shop;
						FetchItems();
					});
				} else {
					FetchItems();
				}
			} else {
				OnSalesFetched(boxes);
			}
		} else {
			if (Utils.BACKEND_LOGS) Debug.Log("Skip roadside shop initialization");
			callback();
		}
	}

	public void OnReloadState() {
		// Clean up local state so initializer reloads sales for this zone
		Unlink();
		boxes.Clear();
	}

	protected virtual void OnDisable() {
		Unlink();
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		Unlink();
	}

	protected virtual void OnInitialize() {
	}

	protected override void OnObjectUnlocked(bool duringGameplay) {
		base.OnObjectUnlocked(duringGameplay);
		if (!_initialized && gameObject.activeSelf) {
			// The empty callback is still non-null, so completion sets _initialized.
			Initialize(delegate {});
		}
	}

	private void Unlink() {
		// Shop is disabled, unregister from events
		Events.Unregister(OnBackendEvent,
						  GameEvent.Type.ROADSHOP_ITEM_ON_SALE,
						  GameEvent.Type.ROADSHOP_ITEM_SOLD,
						  GameEvent.Type.ROADSHOP_ITEM_SALE_CANCELLED);
	}

	public void OverrideSalesFetcher(Action<Action<List<ShopBox>>> fetcher) {
		if (fetcher == null) {
			_salesFetcher = FetchFromBackend;
		} else {
			_salesFetcher = fetcher;
			FetchItems();
		}
	}

	public void OverridePurchaseMethod(Action<Player, RoadShopItem, Action<bool>> method) {
		if (method == null) {
			_purchaseMethod = DefaultPurchaseMethod();
		} else {
			_purchaseMethod = method;
		}
	}

	public void OverrideShopInfo(RoadsideShopInfo info) {
		// Only override if we don't have a shop owner set by network
		if (shopInfo.player == null) {
			shopInfo = info;
		}

		// Always override state to handle editor preview toggling
		OnSalesFetched(CreateBoxes(shopInfo.size));
	}

	private Action<Player, RoadShopItem, Action<bool>> DefaultPurchaseMethod() {
		// Purchases in the editor outside debug mode always succeed locally
		if (!Utils.DEBUG_MODE && Application.isEditor) {
			return DebugPurchase;
		} else {
			return Backend.instance.Buy;
		}
	}

	protected void FetchItems() {
		// Send Query to server using Backend class
		_salesFetcher(OnSalesFetched);
	}

	private void FetchFromBackend(Action<List<ShopBox>> callback) {
		// No owner means nothing to list, and the callback is never called, so the initializer
		// callback stays pending.
		if (shopInfo.player == null) return;

		if (Utils.DEBUG_MODE) Debug.Log("Fetching RoadSideShop sales");
		Backend.instance.ListSales(
			delegate(List<RoadShopItem> list) {
				if (Utils.DEBUG_MODE) Debug.LogFormat("Fetched {0} RoadSideShop sales", list.Count);
				// Sales whose box index is beyond the stored size enlarge the shop; for example a
				// sale in box 5 gives at least 6 boxes.
				int minSize = list.Count > 0 ? list.Max(i => i.boxIndex + 1) : 0;
				int size = Mathf.Max(shopInfo.size, minSize);
				List<ShopBox> boxes = CreateBoxes(size);

				foreach (RoadShopItem item in list) {
					boxes[item.boxIndex].item = item;
				}

				callback(boxes);
			},
			shopInfo.player
		);
	}

	protected virtual void OnSalesFetched(List<ShopBox> boxes) {
		this.boxes = boxes;

		Events.Register(OnBackendEvent,
						GameEvent.Type.ROADSHOP_ITEM_ON_SALE,
						GameEvent.Type.ROADSHOP_ITEM_SOLD,
						GameEvent.Type.ROADSHOP_ITEM_SALE_CANCELLED);

		// Trigger init complete callback
		// Used by shop object to update view as soon as shop is initialized
		OnInitCompleted();
	}

	private void OnInitCompleted() {
		// Trigger callback for roadside shop UI
		onUpdate(this);

		// Initializer member which will stay non-null until shop data is retrieved
		if (_initializerCallback != null) {
			_initializerCallback();
			_initializerCallback = null;
			_initialized = true;
		}
	}

	public override bool IsInteractableInReadOnlyMode() {
		return true;
	}

	protected virtual List<ShopBox> CreateBoxes(int count) {
		// Create each box for remaining shopping items
		List<ShopBox> boxes = new List<ShopBox>();
		for (int i = 0; i < count; i++) {
			boxes.Add(new ShopBox());
		}
		return boxes;
	}

	public void Buy(RoadShopItem item) {
		// Marked sold locally before the purchase result, and it stays marked even if the purchase
		// fails.
		item.isSold = true;
		UpdateBox(item.boxIndex, item);

		Player player = GameController.playerManager.currentPlayer;
		if (!player.IsValid()) {
			Debug.LogErrorFormat("[Player] Invalid seller player object!\n{0}", player);
		}
		if (Utils.IsEmpty(item.id)) {
			Debug.LogErrorFormat("ShopItem is empty!");
		}
		_purchaseMethod(player, item, delegate(bool result) {
			if (result) Events.Trigger(GameEvent.Type.ROADSHOP_ITEM_PURCHASED, item);
			onUpdate(this);
		});
	}

	protected void UpdateBox(int index, RoadShopItem item) {
		boxes[index].item = item;
		onUpdate(this);
	}

	protected void NotifyDataUpdated() {
		if (onUpdate != null) {
			onUpdate(this);
		}
	}

	public List<ShopBox> GetBoxes() {
		// Returns a copy of the list, but the boxes themselves are shared.
		return boxes.ToList();
	}

	public override bool OnClick(PointerEventData eventData) {
		if (!base.OnClick(eventData)) {
			UIController.instance.ShowRoadsideShopPanel(this);
			return true;
		}

		return false;
	}

	private void OnBackendEvent(GameEvent ev) {
		BackendEvent info = ev.GetObject<BackendEvent>();

		// Do we have this box on our shop?
		if (info.boxIndex >= boxes.Count) return;

		// Is event for my shop?
		if (info.player == null) {
			Debug.LogErrorFormat("Shop event without valid player object");
			return;
		}

		if (shopInfo.player == null) {
			Debug.LogError("Shop info object doesn't have player object");
			return;
		} else if (shopInfo.player.id != info.player.id) {
			return;
		}

		ShopBox box = boxes[info.boxIndex];

		switch(ev.type) {
			case GameEvent.Type.ROADSHOP_ITEM_ON_SALE:
				UpdateBox(info.boxIndex, info.item);
				// The analytics call reads box.item, which is the item just placed by UpdateBox.
				MyGameAnalytics.LogDesign(GameEvent.Type.ROADSHOP_ITEM_ON_SALE.ToString(), box.item.type);
				break;
			case GameEvent.Type.ROADSHOP_ITEM_SOLD:
				// A sold event for an empty box does nothing, so no notification or coin log
				// happens.
				if (!box.isEmpty) {
					box.item.isSold = true;
					UpdateBox(info.boxIndex, box.item);
					OnItemSold(box);
					MyGameAnalytics.LogResourceGet(new ProductCount(typeof(Coins), box.item.price), MyGameAnalytics.RESOURCE_FLOW_WAY.RoadsideShop);
				}
				break;
			case GameEvent.Type.ROADSHOP_ITEM_SALE_CANCELLED:
				UpdateBox(info.boxIndex, null);
				break;
		}
	}

	protected virtual void OnItemSold(ShopBox box) {
		// Override to show a notification or do something else after an item is sold
	}

	private static void DebugPurchase(Player player, RoadShopItem item, Action<bool> callback) {
		item.isSold = true;

		// Generally, we don't want to update the item as sold from debug purchase method,
		// but we call backend always on debug mode, and it's possible to have extra rewards
		// left on the roadside shop. So we update the item as sold this time ( locally only )
		// just to make sure.
		callback(true);
	}

	public override int GetFarmMinLevel() {
		return Params.GetGeneralGameParam<int>("MIN_LEVEL_ROADSIDE_SHOP");
	}
}

/*
 * Holds the player's currency balances and the catalogue of real-money products, and handles
 * purchases through Unity IAP. Start builds the product table from game parameters, creates the
 * sale manager and an IAPManager, then starts purchasing with that table and registers for save
 * and load. The table must exist before purchasing starts because its values are passed in. When
 * the store initializes, OnInitialized copies localized prices and titles onto the items. A
 * purchase is receipt-checked in ProcessPurchase, granted through OnItemPurchased and reported to
 * purchaseCallback subscribers. The nested InternalPromo sells gem-priced bundles that never reach
 * the store.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;


public class StoreInventory: LazyMonoBehaviour, SerializableObject, IStoreListener, BackendObserver {

	/// <summary>
	/// Store product IDs: ApplyPrices and OnItemPurchased look items up by the store's definition
	/// id, so each key must equal a configured store product ID.
	/// </summary>
	public static readonly string gemsPack1 				= "gems_pack_1";
	public static readonly string gemsPack2 				= "gems_pack_2";
	public static readonly string gemsPack3 				= "gems_pack_3";
	public static readonly string gemsPack4 				= "gems_pack_4";
	public static readonly string gemsPack5 				= "gems_pack_5";
	public static readonly string gemsPack6 				= "gems_pack_6";
	public const string welcomePack 				= "welcome_pack";
	public const string coinsPack 				= "coins_pack";
	public const string cardsPack 				= "cards_pack";
	public const string fishingPack 				= "fishing_pack";
	public static readonly string thanksPack 				= "thanks_pack";
	public static readonly string christmasPack				= "christmas_pack";

	public InternalPromo toolsPromo;
	public InternalPromo coinsPromo;

	#region public properties
	public int coins {get; set;}

	public int gems {get; set;}

	public int clovers {get; set;}

	public bool welcomePackPurchased {
		get { return _welcomePackPurchased; }
	}

	public IAPSaleManager saleManager {
		get {
			return _saleManager;
		}
	}
	#endregion

	#region private fields
	/// <summary>
	/// Static and keyed by product ID; it is filled in Start, and every lookup assumes Start has
	/// already run.
	/// </summary>
	static Dictionary<string, VirtualItem> _products;

	bool _welcomePackPurchased;
	/// <summary>
	/// Starts with an empty delegate so it can be invoked without a null check even when nobody has
	/// subscribed.
	/// </summary>
	event Action<PurchaseEventArgs> _purchaseCallback = delegate { };

	IAPManager _iapManager;
	IAPSaleManager _saleManager;
	/// <summary>
	/// Set by ReadState once saved balances are loaded, which stops InitRemoteProperties from
	/// replacing them with the starting amounts.
	/// </summary>
	bool _stateInitialized;

	//static fields
	private static Dictionary<int,int> _rushPrices = new Dictionary<int, int> () {
		{0,0},
		{10 * 60, 1},
		{1200, 2},
		{30 * 60,3},
		{60 * 60,4},
		{2 * 60 * 60,5},
		{3 * 60 * 60,6},
		{4 * 60 * 60,7},
		{5 * 60 * 60,8},
		{6 * 60 * 60,9},
		{8 * 60 * 60,10},
		{10 * 60 * 60,11},
		{12 * 60 * 60,12},
		{15 * 60 * 60,14},
		{18 * 60 * 60,16},
		{21 * 60 * 60,18},
		{24 * 60 * 60,20},
		{27 * 60 * 60,22},
		{30 * 60 * 60,24},
	};
	#endregion

	void Start () {
		// Gem packs contain only gems, with amounts read from general game parameters.
		_products = new Dictionary<string,VirtualItem> {
			{gemsPack1, new VirtualItem(gemsPack1, new ProductCount(typeof(Gems), Params.GetGeneralGameParam<int>("IAP_GEMS_PACK1")))},
			{gemsPack2, new VirtualItem(gemsPack2, new ProductCount(typeof(Gems), Params.GetGeneralGameParam<int>("IAP_GEMS_PACK2")))},
			{gemsPack3, new VirtualItem(gemsPack3, new ProductCount(typeof(Gems), Params.GetGeneralGameParam<int>("IAP_GEMS_PACK3")))},
			{gemsPack4, new VirtualItem(gemsPack4, new ProductCount(typeof(Gems), Params.GetGeneralGameParam<int>("IAP_GEMS_PACK4")))},
			{gemsPack5, new VirtualItem(gemsPack5, new ProductCount(typeof(Gems), Params.GetGeneralGameParam<int>("IAP_GEMS_PACK5")))},
			{gemsPack6, new VirtualItem(gemsPack6, new ProductCount(typeof(Gems), Params.GetGeneralGameParam<int>("IAP_GEMS_PACK6")))}
		};
			
		// Bundles take their contents from the Promotions row with the matching IAP id.
		// SetBaseItemID ties each one to a gem pack, which also keeps it out of
		// GetItemsForPurchase.
		_products.Add(welcomePack, new VirtualItem(welcomePack, GetItemsForPackID(welcomePack), ProductType.Consumable).SetBaseItemID(gemsPack3));
		_products.Add(coinsPack, new VirtualItem(coinsPack, GetItemsForPackID(coinsPack), ProductType.Consumable).SetBaseItemID(gemsPack4));
		_products.Add(cardsPack, new VirtualItem(cardsPack, GetItemsForPackID(cardsPack), ProductType.Consumable).SetBaseItemID(gemsPack5));
		_products.Add(fishingPack, new VirtualItem(fishingPack, GetItemsForPackID(fishingPack), ProductType.Consumable).SetBaseItemID(gemsPack4));
		_products.Add(thanksPack, new VirtualItem(thanksPack, GetItemsForPackID(thanksPack), ProductType.Consumable).SetBaseItemID(gemsPack3));
		_products.Add(christmasPack, new VirtualItem(christmasPack, GetItemsForPackID(christmasPack), ProductType.Consumable).SetBaseItemID(gemsPack4));

		_saleManager = gameObject.GetOrAddComponent<IAPSaleManager> ();

		_iapManager = new IAPManager (this);
		_iapManager.InitializePurchasing (_products.Values);

		GameSerializer.RegisterController (this, true);

		// The 16 equals GiveTools' 8 tool types × 2 each. The coins promo amount is likewise twice
		// IAP_COINS_PACK2_AMOUNT, matching what GiveCoins grants.
		toolsPromo = new InternalPromo (INTERNAL_PROMO_TYPE.TOOLS, 16, "HintsPanel.ToolsInfo.Title", "-40%", new ProductCount(typeof(Gems), 45));
		coinsPromo = new InternalPromo (INTERNAL_PROMO_TYPE.COINS, (Params.GetGeneralGameParam<int>("IAP_COINS_PACK2_AMOUNT")) * 2, "Product.Coins", "-50%", new ProductCount(typeof(Gems), Params.GetGeneralGameParam<int>("IAP_COINS_PACK2_PRICE")));
	}

	public void RestorePurchases(){
		_iapManager.RestorePurchases ();
	}

	public event Action<PurchaseEventArgs> purchaseCallback {
		add { _purchaseCallback += value; }
		remove { _purchaseCallback -= value; }
	}

	#region private methods

	/// <summary>
	/// Retries store initialization when the backend returns and the first attempt has not
	/// finished; before Start, _iapManager is null and nothing happens.
	/// </summary>
	public void OnBackendAvailable(){
		if (_iapManager != null && !_iapManager.IsControllerInitialized ())
			_iapManager.InitializePurchasing (_products.Values);
	}
	
	public void OnBackendUnreachable (){
		
	}

	List<ProductCount> GetItemsForPackID (string iapId){
		var packData = GameController.parameters.GetRow ("Promotions", Params.IAP_ID, iapId);
		var items = (Dictionary<string, object>) packData [Params.ITEMS];
		return GetItemsFromData (items);
	}

	public List<ProductCount> GetItemsForPromoId (string promoID){
		var promoData = GameController.parameters.GetRow ("Promotions", Params.ID, promoID);
		var items = (Dictionary<string, object>) promoData [Params.ITEMS];
		return GetItemsFromData (items);
	}

	/// <summary>
	/// Each key is a type name resolved with Type.GetType and each value a count. Chest types are
	/// wrapped as TreasureChestProduct and decoration types as PackedDecoration; any other key
	/// becomes a plain typed product count.
	/// </summary>
	List<ProductCount> GetItemsFromData(Dictionary<string, object> data){
		var items = new List<ProductCount>();
		foreach (var item in data) {
			var productType = Type.GetType (item.Key);
			var count = Utils.Cast<int> (item.Value);
			if (typeof(TreasureChest).IsAssignableFrom(productType)) {
				items.Add (new ProductCount(TreasureChestProduct.FromChestType (productType), count));
			} else if (typeof(Decoration).IsAssignableFrom(productType)){
				items.Add (new ProductCount(new PackedDecoration (productType), count));
			} else {
				items.Add (new ProductCount (Type.GetType (item.Key), count));
			}
		}
		return items;
	}

	protected override void InitRemoteProperties (){
		base.InitRemoteProperties ();
		// Starting balances apply only to a fresh game; a loaded save keeps its own coins and
		// gems.
		if (!_stateInitialized) {
			coins = Params.GetGeneralGameParam<int>("START_AMOUNT_COINS");
			gems = Params.GetGeneralGameParam<int>("START_AMOUNT_GEMS");
		}
	}

	protected override void OnBackendInitialized(){
		base.OnBackendInitialized ();
		BackendManager.instance.RegisterCallbacks (this, true);
	}
	#endregion

	#region IStoreListener implementation
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions){
		ApplyPrices (controller);
	}

	public void OnInitializeFailed (InitializationFailureReason error){
		
	}

	/// <summary>
	/// Outside the editor, the receipt must hold an entry whose productID equals the purchased
	/// product's ID, or an exception is thrown. Any exception here, whether from validation,
	/// granting or subscribers, is logged and reported as SignatureInvalid through
	/// OnPurchaseFailed. Complete is returned on every path, so the store treats the transaction as
	/// finished either way.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args){
		try {
			if (!Application.isEditor) {
				//Validate receipt
				var validator = new CrossPlatformValidator (GooglePlayTangle.Data (), AppleTangle.Data (), UnityChannelTangle.Data (), Application.identifier);
				var result = validator.Validate (args.purchasedProduct.receipt);
				var productId = args.purchasedProduct.definition.id;
				if (result == null || !result.Any (receipt => receipt != null && receipt.productID == productId)) {
					throw new Exception ("Receipt does not contain product with ID " + productId);
				}
			}
			OnItemPurchased (args.purchasedProduct);
			_purchaseCallback (args);
		} catch (Exception e) {
			Debug.LogException (e);
			OnPurchaseFailed (args.purchasedProduct, PurchaseFailureReason.SignatureInvalid);
		}
		return PurchaseProcessingResult.Complete;
	}
		
	public void OnPurchaseFailed (UnityEngine.Purchasing.Product i, PurchaseFailureReason p){
		// Subscribers receive null on failure, so handlers must check for it before reading the
		// args.
		_purchaseCallback (null);
		UIController.instance.ShowAlert (Utils.GetLocalized("Panel.IAP.UnableToPurchase"), "OK", null);
		MyGameAnalytics.LogDesign ("IAP_OFFER_CANCEL", new Pair<MyGameAnalytics.ParameterType, string>(MyGameAnalytics.ParameterType.ID, i.definition.id),
			new Pair<MyGameAnalytics.ParameterType, string>(MyGameAnalytics.ParameterType.SOURCE, p.ToString()));
	}
	#endregion

	/// <summary>
	/// Copies store metadata onto matching items; store products with no entry in _products are
	/// only logged. VIP unlocking depends on a product's index in the store's product array, not on
	/// its ID: indices at or above VIP_UNLOCKED_BY_ITEM_NUMBER unlock VIP.
	/// </summary>
	void ApplyPrices(IStoreController storeController){
		var products = storeController.products.all;
		for (int i = 0; i < products.Length; i++) {
			var product = products [i];
			if (_products.ContainsKey(product.definition.id)) {
				var virtualItem = _products[product.definition.id];
				virtualItem.SetPrice ((float) product.metadata.localizedPrice, product.metadata.localizedPriceString);
				virtualItem.SetTitle (product.metadata.localizedTitle);
				virtualItem.SetDescription (product.metadata.localizedDescription);
				virtualItem.SetUnlocksVIP (i >= Values.VIP_UNLOCKED_BY_ITEM_NUMBER);
			} else {
				Debug.LogError ("Unknown IAP product: " + product.definition.id);
			}
		}
	}

	public void Purchase(VirtualItem virtualItem){
		_iapManager.BuyProductID (virtualItem.id);
	}

	/// <summary>
	/// Grants the contents, fires IAP_PURCHASED with the store product (TimeLimitedOffersManager
	/// listens for it), plays a sound and logs analytics. An unknown ID throws, and ProcessPurchase
	/// turns that into a failure.
	/// </summary>
	void OnItemPurchased(UnityEngine.Purchasing.Product product){
		var productId = product.definition.id;
		if (_products.ContainsKey (productId)) {
			var virtualItem = _products [productId];
			CollectPurchasedItem (virtualItem.items, virtualItem.id, true);
			Events.Trigger (GameEvent.Type.IAP_PURCHASED, product);
			SoundManager.instance.Play ("buy");
			MyGameAnalytics.LogDesign ("IAP_OFFER_FINISH", new Pair<MyGameAnalytics.ParameterType, string>(MyGameAnalytics.ParameterType.ID, productId),
				null);
		} else {
			throw new Exception ("GameEconomy ERROR: Can't give item with ID " + productId + ". Item doesn't exist.");
		}
	}

	/// <summary>
	/// Items with no animation target are collected directly. All others first wake their storage
	/// in force mode and then animate in, with farm tools using the special animation. Per-item
	/// analytics are logged only when withAnalytics is set, which CollectItem passes as false.
	/// </summary>
	void CollectPurchasedItem(List<ProductCount> items, string itemID, bool withAnalytics){
		foreach (var item in items) {
			if (item.product.GetAnimationTarget () == null) {
				item.Collect ();
			} else if (typeof(FarmTool).IsAssignableFrom (item.product.GetType ())) {
				Storage.ForType (item.product.GetType ()).AwakeForceMode ();
				item.WithSpecialAnimation ().CollectAndAnimate ();
			} else {
				Storage.ForType (item.product.GetType ()).AwakeForceMode ();
				item.CollectAndAnimate ();
			}

			if (withAnalytics) {
				MyGameAnalytics.LogResourceGet (item, MyGameAnalytics.RESOURCE_FLOW_WAY.IAP, itemID);
			}
		}
	}

	/// <summary>
	/// Grants an item's contents without analytics and reports whether the ID exists, whereas
	/// GetItem throws for an unknown ID.
	/// </summary>
	public bool CollectItem(string itemID){
		if (_products.ContainsKey (itemID)) {
			var virtualItem = _products [itemID];
			CollectPurchasedItem (virtualItem.items, virtualItem.id, false);
			return true;
		} else {
			return false;
		}
	}
	public List<VirtualItem> GetItemsForPurchase(Currency currency) {
		return _products.Values.Where(item => item.baseItemID == null && item.currency == currency).ToList();
	}

	public VirtualItem GetItem (string itemID){
		if (_products.ContainsKey (itemID)) {
			return _products [itemID];
		}
		throw new Exception ("GameEconomy ERROR: Can't give item with ID " + itemID + ". Item doesn't exist.");
	}

	/// <summary>
	/// Matches on the runtime class's short name, so only classes named Coins, Gems or Clovers map;
	/// any other product throws.
	/// </summary>
	public static Currency GetCurrencyForProduct(Product product){
		switch (product.GetType().Name) {
			case "Coins":
				return Currency.Coins;
			case "Gems":
				return Currency.Gems;
			case "Clovers":
				return Currency.Clovers;
		}
		throw new Exception ("Currency not found for product name: " + product.GetName ());
	}
	#region SerializableObject implementation
	/// <summary>
	/// Field order must match ReadState: coins, gems, then the welcome pack flag.
	/// </summary>
	public void WriteState(ES2Writer writer){
		writer.Write (coins);
		writer.Write (gems);
		writer.Write (_welcomePackPurchased);
	}

	public void ReadState(StateReader reader) {
		coins = reader.Read<int> ();
		gems = reader.Read<int> ();
		_welcomePackPurchased = reader.Read<bool> ();

		_stateInitialized = true;
	}
	#endregion

	public bool purchasingAvailable {
		// Purchasing needs both a network connection and an initialized store controller.
		get { return BackendManager.isNetworkAvailable && _iapManager.IsControllerInitialized (); }
	}

	/// <summary>
	/// Walks the price table in enumeration order and returns the price of the first threshold not
	/// below seconds. For 1500 seconds, thresholds 0, 600 and 1200 are passed and 1800 matches,
	/// giving 3. Zero or negative seconds give 0, and anything over 30 hours falls through to 20.
	/// </summary>
	public static int GetRushPrice(int seconds) {
		foreach (var entry in _rushPrices) {
			if (seconds <= entry.Key) {
				return entry.Value;
			}
		}
		return 20;
	}

	public enum INTERNAL_PROMO_TYPE  {
		TOOLS,
		COINS
	}

	public class InternalPromo {
		public INTERNAL_PROMO_TYPE packType;
		public string description;
		string nameLocKey;
		int amount;
		public ProductCount price;

		public InternalPromo(INTERNAL_PROMO_TYPE packType, int amount, string nameLocKey, string description, ProductCount price) {
			this.packType = packType;
			this.description = description;

			this.nameLocKey = nameLocKey;
			this.amount = amount;
			this.price = price;
		}

		public string GetName() {
			return string.Format("{0} x {1}", amount, Utils.GetLocalized(nameLocKey));
		}

		public string GetImageName() {
			switch (packType) {
			case INTERNAL_PROMO_TYPE.COINS:
				return "cois_pack_3";
			case INTERNAL_PROMO_TYPE.TOOLS:
				// The tools promo reuses the welcome pack's image name.
				return StoreInventory.welcomePack;
			}
			return "cois_pack_3";
		}

		/// <summary>
		/// Works only on the player's own farm. It returns true only when the gem price was spent
		/// and the contents were granted; otherwise it returns false, showing a toast when the
		/// player is visiting another farm.
		/// </summary>
		public bool BuyItem() {
			if (GameController.playerManager.IsCurrentPlayerMe ()) {
				if (price.Spend ()) {
					MyGameAnalytics.LogDesign ("PROMO_BUTTON", packType.ToString ());
					switch (packType) {
					case INTERNAL_PROMO_TYPE.TOOLS:
						GiveTools ();
						break;
					case INTERNAL_PROMO_TYPE.COINS:
						GiveCoins ();
						break;
					}
					return true;
				}
			} else {
				UIController.ShowToastMessage (Utils.GetLocalized ("UI.GoBackToFarm"));
			}
			return false;
		}

		private void GiveCoins() {
			new ProductCount (typeof(Coins), Params.GetGeneralGameParam<int>("IAP_COINS_PACK2_AMOUNT") * 2).CollectAndAnimate ();
		}

		/// <summary>
		/// Each tool's storage is woken in force mode before its two units animate in, as
		/// CollectPurchasedItem does for farm tools.
		/// </summary>
		private void GiveTools() {
			var items = new List<ProductCount> ();
			items.Add (new ProductCount (typeof(Hatchet), 2));
			items.Add (new ProductCount (typeof(Saw), 2));
			items.Add (new ProductCount (typeof(Dynamite), 2));
			items.Add (new ProductCount (typeof(TNTBarrel), 2));
			items.Add (new ProductCount (typeof(Bricks), 2));
			items.Add (new ProductCount (typeof(Boards), 2));
			items.Add (new ProductCount (typeof(Nail), 2));
			items.Add (new ProductCount (typeof(Screw), 2));
			foreach (var item in items) {
				Storage.ForType (item.product.GetType ()).AwakeForceMode ();
				item.WithSpecialAnimation ().CollectAndAnimate ();
			}
		}
	}
}

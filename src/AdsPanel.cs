/*
 * Shows roadside-shop ads as pages of a book-style panel, with an optional pair of store promos or
 * social follow offers placed ahead of them. ApplyObject takes an AdsPoint, builds an AdsAdapter
 * over its ad list, and subscribes to its fetch event. LazyUpdate counts down to the next fetch
 * and then swaps the paid rush button for a free refresh button. Either button flips the book back
 * to page 0 before the list is rebuilt. Clicking a player ad selects that shop and loads the
 * seller's farm.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using System.Linq;

public class AdsPanel : WorldSpacePanel {

	private AdsPoint _adsPoint;
	private Book _book;
	private RushButton _rushButton;
	private Button _refreshButton;
	/// <summary>
	/// True once the fetch countdown has reached zero; exactly one of the rush and refresh buttons
	/// is shown per state until a click hides both.
	/// </summary>
	private bool _canRefresh;
	private Text _timer;
	/// <summary>
	/// The AdsPoint fetch time seen at the last apply, used to tell whether newer ads arrived since
	/// then.
	/// </summary>
	private DateTime _nextUpdateTime;


	public event Action<ListItem> onAdClick = delegate { };

	protected override void Awake() {
		base.Awake();
		_book = GetComponentInChildren<Book>();
		_rushButton = transform.Find("Wrapper/RushButton").GetComponent<RushButton>();
		_rushButton.onRush = OnRushClick;
		_timer = transform.Find("Wrapper/Timer/Label").GetComponent<Text>();
		_refreshButton = transform.Find("Wrapper/RefreshButton").GetComponent<Button>();
		Utils.SetListener(_refreshButton.onClick, OnRefreshClick);
	}

	/// <summary>
	/// Promo and social entries are inserted into the copy that AdsPoint.ads returns, so each
	/// apply starts from the fetched ads only.
	/// </summary>
	protected override void ApplyObject(object obj) {
		_adsPoint = obj as AdsPoint;
		List<RoadsideShopInfo> ads = _adsPoint.ads;

		// Extra entries are skipped while a prioritized roadside-shop purchase quest is active.
		if (CanShowSocialOffers()) {
			// Even farm levels get the two store promos in order, tools then coins; odd levels get
			// up to two unliked social offers.
			if (GameController.farmLevel % 2 == 0) {
				ads.Insert(0, new RoadsideShopInternalPromoAd(GameController.store.toolsPromo));
				ads.Insert(1, new RoadsideShopInternalPromoAd(GameController.store.coinsPromo));
			} else {
				List<PlayerPreferences.SocialLike> list = GameController.playerPreferences.GetUnlikedSocials();
				if (list.Count > 0) {
					ads.Insert(0, new RoadsideShopSocialAd(list[0]));
				}
				if (list.Count > 1) {
					// Both social inserts go to index 0, so with two unliked socials the order
					// ends as list[1], list[0], then the fetched ads.
					ads.Insert(0, new RoadsideShopSocialAd(list[1]));
				}
			}
		}

		_book.SetAdapter(new AdsAdapter(ads, this));

		// The book is reopened at page 1 when it rests on page 0 or when the AdsPoint reports a
		// later fetch time than the stored one; otherwise the reader stays on the current page.
		if (_book.currentPage == 0 || _nextUpdateTime < _adsPoint.nextUpdateTime) {
			_nextUpdateTime = _adsPoint.nextUpdateTime;
			_book.OpenPage(1);
		}
		OnRefreshStateChanged(false);
		// Unsubscribing first keeps repeated applies from attaching the handler more than once.
		_adsPoint.onNewAdsFetched -= OnNewAdsFetched;
		_adsPoint.onNewAdsFetched += OnNewAdsFetched;
		int price = Params.GetGeneralGameParam<int>("ADS_POINT_REFRESH_PRICE");
		_rushButton.rushPriceAmount = price;
	}



	/// <summary>
	/// Recreate runs only after the flip back to sheet 0 ends; the handler then removes itself so
	/// later flips do not rebuild again.
	/// </summary>
	private void OnSheetFlipped(int sheetNumber) {
		if (sheetNumber == 0) {
			Recreate();
			_book.onSheetFlipFinished -= OnSheetFlipped;
		}
	}

	private void OnRefreshStateChanged(bool canRefresh) {
		_canRefresh = canRefresh;
		_rushButton.gameObject.SetActive(!_canRefresh);
		_refreshButton.gameObject.SetActive(_canRefresh);
	}

	private void OnNewAdsFetched() {
		if (!_canRefresh) {
			// The rebuild is deferred until the book rests on page 0 and is not flipping, so pages
			// are not replaced while the reader has one open.
			RunWhen(Recreate, () => _book.currentPage == 0 && !_book.isFlippingPage, 0f);
		}
	}

	/// <summary>
	/// The rush cost is not read here; it was set from the ADS_POINT_REFRESH_PRICE parameter in
	/// ApplyObject.
	/// </summary>
	private void OnRushClick(ProductCount price) {
		OnRefreshClick();
	}

	private void OnRefreshClick() {
		_book.OnClose();
		// A free refresh only rebuilds after the flip. The rush path asks the AdsPoint for a new
		// fetch, and OnNewAdsFetched then rebuilds once the book reaches page 0.
		if (_canRefresh) {
			_book.OpenPage(0);
			_book.onSheetFlipFinished += OnSheetFlipped;
		} else {
			_book.OpenPage(0);
			_adsPoint.FetchAds();
			MyGameAnalytics.LogResourceSpend(_rushButton.rushPrice, MyGameAnalytics.RESOURCE_FLOW_WAY.Rushing, _adsPoint.GetType().Name);
		}
		OnRefreshStateChanged(false);
		// Both buttons stay hidden after a click until the next apply or countdown change shows
		// one again.
		_rushButton.gameObject.SetActive(false);
	}

	public virtual void OnItemClick(ListItem item) {
		// Offline players get an alert instead, unless this AdsPoint ignores backend state.
		if (!BackendManager.instance.IsServerAvailable() && !_adsPoint.ignoreBackendState) {
			UIController.instance.ShowOfflineAlert();
			return;
		}
		onAdClick(item);
		// tagObject is set only in the player-ad branch of PrepareView, and only player ads are
		// given this click handler.
		RoadsideShopInfo info = item.tagObject as RoadsideShopInfo;
		GameController.foreignRoadsideShop.SelectShop(info);
		GameController.instance.LoadOtherFarm(info.player);
		Dismiss();
	}

	protected override void OnDismiss() {
		base.OnDismiss();
		_book.OnClose();
		_adsPoint.onNewAdsFetched -= OnNewAdsFetched;
	}

	public ListItem GetFirstItem() {
		RectTransform rt = _book.GetFirstVisibleSheet();
		return rt == null ? null : rt.GetComponentInChildren<ListItem>();
	}

	protected override void LazyUpdate() {
		base.LazyUpdate();
		if (_adsPoint != null && !_canRefresh) {
			TimeSpan ts = _adsPoint.timeToNextFetch;
			_timer.text = Utils.FormatShort(ts);
			// Only a countdown of exactly zero seconds switches to the refresh state; after that
			// the timer text is no longer updated.
			if (ts.TotalSeconds == 0.0) {
				OnRefreshStateChanged(true);
			}
		}
	}

	public Book book {
		get {
			return _book;
		}
	}

	private bool CanShowSocialOffers() {
		return !GameController.dailyQuests.quests.Any(TutorialRoadsideShopQuest);
	}

	private bool TutorialRoadsideShopQuest(Quest quest) {
		// Matches a prioritized "Businessman" quest whose first task is a roadside-shop purchase;
		// it assumes each such quest has at least one task.
		return quest.isPrioritized && quest.categoryName.Equals("Businessman") && quest.tasks[0].action == GameEvent.Type.ROADSHOP_ITEM_PURCHASED;
	}

	/// <summary>
	/// Feeds the book one page per entry of the list handed to it, so entries inserted in
	/// ApplyObject become pages too.
	/// </summary>
	private class AdsAdapter : Book.BookAdapter {

		private AdsPanel _panel;
		private List<RoadsideShopInfo> _ads;

		public AdsAdapter(List<RoadsideShopInfo> ads, AdsPanel panel) {
			_ads = ads;
			_panel = panel;
		}

		public override int GetCount() {
			return _ads.Count;
		}

		public override GameObject GetFrontPage() {
			GameObject retVal = ObjectPool.GetObject<GameObject>(Prefabs.UI_NEWSPAPER_FRONT);
			retVal.transform.Find("Title/Text").GetComponent<Text>().text = Utils.GetLocalized("Panel.Newspaper.Name");
			retVal.transform.Find("Headline").GetComponent<Text>().text = Utils.GetLocalized("Panel.Newspaper.Headline");
			return retVal;
		}

		protected override ListItem CreateView(int position) {
			return ObjectPool.GetObject<GameObject>(Prefabs.UI_NEWSPAPER_AD).GetComponent<ListItem>();
		}

		public override void PrepareFrontPage(RectTransform page) {
			page.Find("Image/Date").GetComponent<Text>().text = DateTime.Now.ToLongDateString();
		}

		/// <summary>
		/// Views are pooled and reused, so each branch sets all three sub-panels' visibility and
		/// the row's onClick every time.
		/// </summary>
		protected override void PrepareView(int position, ListItem cachedView) {
			RoadsideShopInfo ad = _ads[position];
			if (ad is RoadsideShopSocialAd) {
				cachedView.GetCachedComponent<Transform>("PlayerAd").gameObject.SetActive(false);
				cachedView.GetCachedComponent<Transform>("SocialAd").gameObject.SetActive(true);
				cachedView.GetCachedComponent<Transform>("GemsAd").gameObject.SetActive(false);

				RoadsideShopSocialAd socialAd = (RoadsideShopSocialAd)ad;
				PlayerPreferences.SocialLike socialLike = socialAd.socialLike;
				UIController.DisplaySprite(socialLike.adType.ToString(), cachedView.GetCachedComponent<Image>("SocialAd/Image"));
				cachedView.GetCachedComponent<Text>("SocialAd/Name").text = socialLike.adType.ToString();
				cachedView.GetCachedComponent<Text>("SocialAd/FollowButton/Text").text = Utils.GetLocalized((socialLike.adType == PlayerPreferences.SocialAdType.Facebook) ? "UI.Like" : "UI.Follow");
				Button button = cachedView.GetCachedComponent<Button>("SocialAd/FollowButton");
				button.interactable = !socialLike.liked;
				// The button is captured so LikeSocial can disable it after the follow.
				Utils.SetListener(button.onClick, () => LikeSocial(socialLike, button));
				cachedView.onClick = null;
				cachedView.GetCachedComponent<Text>("SocialAd/RewardText").text = Utils.GetLocalized("UI.Reward");
				UIController.DisplaySprite(socialAd.socialLike.reward.type, cachedView.GetCachedComponent<Image>("SocialAd/RewardImage"));
				cachedView.GetCachedComponent<Text>("SocialAd/RewardImage/Text").text = socialLike.reward.count.ToString();

			} else if (ad is RoadsideShopInternalPromoAd) {
				cachedView.GetCachedComponent<Transform>("PlayerAd").gameObject.SetActive(false);
				cachedView.GetCachedComponent<Transform>("SocialAd").gameObject.SetActive(false);
				cachedView.GetCachedComponent<Transform>("GemsAd").gameObject.SetActive(true);

				RoadsideShopInternalPromoAd promoAd = (RoadsideShopInternalPromoAd)ad;
				StoreInventory.InternalPromo promo = promoAd.internalPromo;
				UIController.DisplaySprite(promo.GetImageName(), cachedView.GetCachedComponent<Image>("GemsAd/Image"));
				cachedView.GetCachedComponent<Text>("GemsAd/Ribbon/PromoText").text = promo.description;
				cachedView.GetCachedComponent<Text>("GemsAd/Name").text = promo.GetName();
				cachedView.GetCachedComponent<Text>("GemsAd/FollowButton/Text").text = promo.price.count.ToString();
				Button button = cachedView.GetCachedComponent<Button>("GemsAd/FollowButton");
				Utils.SetListener(button.onClick, () => {
					// The panel closes only when the purchase succeeds.
					if (promo.BuyItem()) {
						_panel.Dismiss();
					}
				});
				cachedView.onClick = null;

			} else {
				cachedView.GetCachedComponent<Transform>("PlayerAd").gameObject.SetActive(true);
				cachedView.GetCachedComponent<Transform>("SocialAd").gameObject.SetActive(false);
				cachedView.GetCachedComponent<Transform>("GemsAd").gameObject.SetActive(false);

				cachedView.tagObject = ad;
				cachedView.GetCachedComponent<Text>("PlayerAd/Avatar/Level/Text").text = ad.player.level.ToString();
				GameController.playerManager.DisplayPicture(ad.player, cachedView.GetCachedComponent<Image>("PlayerAd/Avatar/Image"));
				cachedView.GetCachedComponent<Text>("PlayerAd/Name").text = ad.player.name;
				cachedView.GetCachedComponent<Text>("PlayerAd/Product").text = Product.GetName(ad.cover.type);
				cachedView.GetCachedComponent<Text>("PlayerAd/Coins/Text").text = ad.cover.price.ToString();
				cachedView.GetCachedComponent<Text>("PlayerAd/Count/Text").text = ad.cover.quantity.ToString();
				cachedView.onClick = _panel.OnItemClick;
				UIController.DisplaySprite(Type.GetType(ad.cover.type), cachedView.GetCachedComponent<Image>("PlayerAd/Count"));
			}
		}

		/// <summary>
		/// The offer is marked liked before the reward is collected, so a second click on the same
		/// offer does nothing; the reward animation starts after a delay, from the button's
		/// position.
		/// </summary>
		private void LikeSocial(PlayerPreferences.SocialLike socialLike, Button button) {
			if (!socialLike.liked) {
				Application.OpenURL(socialLike.url);
				socialLike.liked = true;
				UIController.instance.Invoke(() => socialLike.reward.CollectAndAnimate(button.transform.position, true), 1);

				button.interactable = false;
			}
		}
	}
}

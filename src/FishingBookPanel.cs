/*
 * Shows caught fish in a FishingBook, one page per registry entry, using a nested adapter. The
 * adapter fills pooled pages from registry entries. A caught fish shows either a pending weight
 * reward with a claim button, or progress toward its maximum mass with threshold markers. Claiming
 * goes through the registry and then refreshes the whole panel, which rebinds every page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FishingBookPanel : WorldSpacePanel {
	private FishingRegistry _fishingRegistry;
	private FishingBook _fishingBook;

	/// <summary>
	/// Starts with an empty handler so it can be raised without a null check.
	/// </summary>
	public event System.Action<ListItem> onFishClick = (a) => { };

	protected override void Awake() {
		base.Awake();
		_fishingRegistry = FishingRegistry.instance;
		_fishingBook = GetComponentInChildren<FishingBook>();
	}

	protected override void ApplyObject(object obj) {
		// A new adapter is built on every apply, so the pages reflect current registry data.
		_fishingBook.SetAdapter(new FishingBookAdapter(_fishingRegistry.GetFishingEntries(), this));
		var firstFishIndexWithReward = _fishingRegistry.GetFirstFishIndexWithReward();
		// Fish index i is shown on page i + 1. A pending reward opens that fish's page. With none,
		// the page changes only if the book is on page 0.
		if (_fishingBook.currentPage == 0 && firstFishIndexWithReward == -1) {
			_fishingBook.OpenPage(1);
		} else if(firstFishIndexWithReward > -1) {
			_fishingBook.OpenPage(firstFishIndexWithReward + 1);
		}
	}

	private class FishingBookAdapter : Book.BookAdapter {
		private FishingBookPanel _panel;
		private List<FishingRegistry.Entry> _fishList;

		public FishingBookAdapter(List<FishingRegistry.Entry> fishList, FishingBookPanel panel) {
			_fishList = fishList;
			_panel = panel;
		}

		public override int GetCount() {
			// The count comes from the registry, not from the list passed in. PrepareView indexes
			// that list by position, so the two sizes must match.
			return FishingRegistry.instance.GetFishCount();
		}

		public override GameObject GetFrontPage() {
			var page = ObjectPool.GetObject<GameObject>(Prefabs.UI_FISHING_BOOK_FRONT);
			page.transform.Find("Title/Text").GetComponent<Text>().text = Utils.GetLocalized("Panel.FishingBook.Name");
			return page;
		}

		public override GameObject GetBackPage() {
			// The back uses the same front prefab. PrepareBackPage then mirrors it and hides its
			// title and photo.
			return GetFrontPage();
		}

		public override void PrepareFrontPage(RectTransform page) {
			page.Find("Title").gameObject.SetActive(true);
			page.Find("Photo").gameObject.SetActive(true);
			page.localScale = Vector3.one;
		}

		public override void PrepareBackPage(RectTransform page) {
			// A negative x scale mirrors the page for the reverse side.
			page.localScale = new Vector3(-1, 1, 1);
			page.Find("Title").gameObject.SetActive(false);
			page.Find("Photo").gameObject.SetActive(false);
		}

		protected override ListItem CreateView(int position) {
			return ObjectPool.GetObject<GameObject>(Prefabs.UI_FISH_PAGE).GetComponent<ListItem>();
		}

		protected override void PrepareView(int position, ListItem cachedView) {
			var fishInfo = _fishList[position];
			var fish = fishInfo.fish;
			cachedView.GetCachedComponent<Image>("Avatar").color = FishingRegistry.GetColorForFish(fish);

			var progressBar = cachedView.GetCachedComponent<ProgressBar>("ProgressBar");
			var rewardInfo = cachedView.GetCachedComponent<Transform>("RewardInfo");
			var noFishText = cachedView.GetCachedComponent<Text>("NoFishText");

			// Fish is not caught
			if(fishInfo.catchCount == 0) {
				progressBar.gameObject.SetActive(false);
				rewardInfo.gameObject.SetActive(false);
				noFishText.gameObject.SetActive(true);

				cachedView.GetCachedComponent<Transform>("MaxMassStamp").gameObject.SetActive(false);
				cachedView.GetCachedComponent<Text>("Name").text = "???";
				noFishText.text = "???";

				cachedView.GetCachedComponent<Image>("Avatar/Glow").gameObject.SetActive(false);
				UIController.DisplaySprite(fishInfo.fishType, cachedView.GetCachedComponent<Image>("Avatar/Image"));
				// Uncaught fish appear as a dark silhouette at 20% opacity.
				var color = new Color(0f, 0f, 0f, 0.2f);
				cachedView.GetCachedComponent<Image>("Avatar/Image").color = color;
				cachedView.GetCachedComponent<Text>("BestCatch").gameObject.SetActive(false);
			} else {
				noFishText.gameObject.SetActive(false);
				cachedView.GetCachedComponent<Text>("Name").text = Utils.FormatHeaderText(fishInfo.nameKey);
				var bestCatchText = Utils.GetLocalizedWeightDisplay(fishInfo.bestMass);
				cachedView.GetCachedComponent<Image>("Avatar/Glow").gameObject.SetActive(true);
				cachedView.GetCachedComponent<Image>("Avatar/Glow").color = FishingRegistry.GetGlowColorForFish(fish);

				// If Caught at least 1 time, display 
				UIController.DisplaySprite(fishInfo.fishType, cachedView.GetCachedComponent<Image>("Avatar/Image"));
				cachedView.GetCachedComponent<Image>("Avatar/Image").color = Color.white;

				cachedView.GetCachedComponent<Text>("BestCatch").gameObject.SetActive(true);
				cachedView.GetCachedComponent<Text>("BestCatch").text = Utils.GetLocalized("Panel.FishingBook.BestCatch", bestCatchText);
				cachedView.GetCachedComponent<Transform>("MaxMassStamp").gameObject.SetActive(fishInfo.IsMaxMass());

				// Reward active?
				if (fishInfo.IsAnyRewardActive()) {
					progressBar.gameObject.SetActive(false);
					rewardInfo.gameObject.SetActive(true);
					var rewardIndex = fishInfo.GetActiveRewardIndex();

					// The active reward index picks the weight threshold whose second value is the
					// icon shown.
					UIController.DisplaySprite(FishingRegistry.instance.GetWeightTresholds()[rewardIndex].value2,
						cachedView.GetCachedComponent<Image>("RewardInfo/WeightImage"));
					var buttonAnimator = cachedView.GetCachedComponent<ButtonTransitionAnimator>("RewardInfo/ClaimButton");

					buttonAnimator.SetPulseEnabled(true);
					// fishInfo and rewardIndex are locals of this call, so each page's button
					// claims its own fish and tier.
					Utils.SetListener(buttonAnimator.button.onClick, () => { ClaimRewardAndRefresh(fishInfo, rewardIndex, buttonAnimator); });
					buttonAnimator.GetComponentInChildren<Text>().text = Utils.GetLocalized("UI.Claim");
				} 
				// Display progress
				else {
					progressBar.gameObject.SetActive(true);
					rewardInfo.gameObject.SetActive(false);
					progressBar.SetFormatter(new WeightFormatter(fishInfo.maxMass));
					// The bar holds the best mass as a fraction of the maximum. WeightFormatter
					// turns it back into a weight for the label.
					progressBar.SetProgress(fishInfo.bestMass / fishInfo.maxMass);

					progressBar.PaintTresholds(Prefabs.UI_FISHING_WEIGHT_REWARD_TRESHOLD, 4, (t, index) => {
						var card = t.GetComponent<LabeledButton>();
						var treshold = FishingRegistry.instance.GetWeightTresholds()[index].value1;
						var rewardIcon = FishingRegistry.instance.GetWeightTresholds()[index].value2;
						UIController.DisplaySprite(rewardIcon, card.icon);
						// Marker icons grow with their index: 0.625 at index 0 up to 1.0 at index
						// 3.
						card.icon.transform.localScale = new Vector3(0.625f + 0.125f * index, 0.625f + 0.125f * index, 1f);
						// The threshold weight is what PaintTresholds receives for placing this
						// marker.
						return treshold;
					});
				}
			}
		}

		private void ClaimRewardAndRefresh(FishingRegistry.Entry fish, int rewardIndex, ButtonTransitionAnimator buttonAnimator) {
			// The button's world position goes with the claim.
			FishingRegistry.instance.ClaimReward(fish.fishType, rewardIndex, buttonAnimator.transform.position);
			buttonAnimator.SetPulseEnabled(false);
			// Removing listeners makes a second tap a no-op until the refresh rebinds the page.
			buttonAnimator.button.onClick.RemoveAllListeners();
			Events.Trigger(GameEvent.Type.FISH_REWARDED, fish);
			_panel.Refresh();
		}

		private class WeightFormatter : ProgressBar.Formatter {
			private float _maxMass;

			public WeightFormatter(float max) {
				_maxMass = max;
			}

			public override string Format(float progress) {
				// Multiplies the fraction back into mass, e.g. 0.25 of a 3.0 maximum gives 0.75,
				// shown with up to two decimals.
				return string.Format("{0:0.##} / {1}", Utils.GetLocalizedWeight(progress * _maxMass), Utils.GetLocalizedWeightDisplay(_maxMass));
			}
		}
	}
}

/*
 * Shows a building's next upgrade with its price, stars, collectible card and stat bonuses, and
 * runs the upgrade sequence. ApplyObject fills the panel for the current level and previews the
 * bonuses one level higher. A click spends the price and starts a chain of callbacks:
 * StartUpgradeAnimations zooms the card in, DropCard shrinks it back and adds a glow,
 * UpgradeAndClose refreshes the view and schedules Dismiss, and OnDismiss finally calls
 * Building.Upgrade. The _upgraded flag carries the successful payment through that chain and is
 * cleared once the upgrade has been applied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildingUpgradePanel : WorldSpacePanel {

	Building _building;
	ProductCount _upgradePrice;   // price of next upgrade, depends on current building level

	Text _header;  // describes what is cool in upgrade
	Text _priceText;

	Transform[] _levelCards;  // for each upgrade there will be the card with named after it, all cards are grouped here
	Transform _stats;  // list of stats with numeric values

	ToggleBar _levelBar;  // shows how many upgrades have been made
	Button _upgradeButton;
	ParticleSystem _revealGlow;  // a glowing circle revealed by new level of the building
	
	/// <summary>
	/// Set only when Spend succeeds. DropCard, UpgradeAndClose and OnDismiss act only while it is
	/// true, and OnDismiss clears it after Building.Upgrade has run.
	/// </summary>
	bool _upgraded;  // flag set when upgrae was actually performed, see why it is needed below

	protected override void Awake() {
		base.Awake();
		Transform content = transform.Find("Wrapper/Layout/ContentPanel");
		// Cards are indexed by level. StartUpgradeAnimations and DropCard index this array with
		// the building's current level directly, so they rely on that level being 0, 1 or 2.
		_levelCards = new Transform[] {
			content.Find("CollectibleListItem"),
			content.Find("CollectibleListItem1"),
			content.Find("CollectibleListItem2"),
		};
		_stats = transform.Find("Wrapper/Layout/Stats");
		_levelBar = transform.Find("Wrapper/Layout/Level").GetComponent<ToggleBar>();
		_upgradeButton = transform.Find("Wrapper/Layout/UpgradeButton").GetComponent<Button>();
		Utils.SetListener(_upgradeButton.onClick, StartUpgradeAnimations);
		_upgradeButton.transform.Find("Text").GetComponent<Text>().text = Utils.GetLocalized("UI.Upgrade");
		_priceText = _upgradeButton.transform.Find("Image/PriceText").GetComponent<Text>();
		_header = transform.Find("Wrapper/Header").GetComponent<Text>();
		_header.text = Utils.GetLocalized("Panel.BuildingUpgrade.Description");
	}

	protected override void ApplyObject(object obj) {
		SetTitle(Utils.GetLocalized("Panel.BuildingUpgrade.Title"));
		_building = obj as Building;
		// Every showing starts unpaid; only a successful Spend in StartUpgradeAnimations sets the
		// flag again.
		_upgraded = false;
		if(_building.IsFurtherUpgradePossible()) {  // show info about next upgrade
			// The price is kept so StartUpgradeAnimations can spend it and pass it to the
			// analytics log.
			_upgradePrice = _building.GetUpgradePrice();
			_upgradeButton.gameObject.SetActive(true);
			SetUpgradeButtonEnabled(_building.IsReadyForUpgrade());
			_priceText.text = _upgradePrice.count.ToString();			
			UIController.DisplaySprite(_upgradePrice.product.GetType(), _upgradeButton.transform.Find("Image").GetComponent<Image>());
		} else {
			// At the last level the button is hidden, so the upgrade chain cannot be started from
			// this showing.
			_upgradeButton.gameObject.SetActive(false);
		}
		RefreshStars(_building.currentLevel);
		RefreshCards(_building.currentLevel);
		// Bonuses are previewed for currentLevel + 1, so each row pairs the current value with the
		// change the upgrade would bring.
		RefreshBonuses(_building.currentLevel + 1);
	}

	void SetUpgradeButtonEnabled(bool enabled) {
		_upgradeButton.interactable = enabled;
		_upgradeButton.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(enabled);
	}

	void RefreshStars(int forLevel) {
		_levelBar.SetLevel(forLevel);
		bool readyForUpgrade = _building.IsReadyForUpgrade();
		// The star index is clamped to 2. For example, level 1 colours star 1 and level 5 colours
		// star 2. It is coloured POSITIVE when the building is ready for upgrade and white
		// otherwise.
		_levelBar.SetToggleColor(Mathf.Min(2, forLevel), readyForUpgrade ? Colors.POSITIVE : Color.white);
	}

	void RefreshBonuses(int forLevel) {
		List<Bonus> nextBonuses = _building.GetBonusesOnLevel(forLevel);
		// Wells use row 0 for water capacity and row 1 for the time bonus. Other buildings use row
		// 0 for experience and row 1 for time.
		if(_building is Well) {
			Well well = _building as Well;
			int currentCapacity = well.capacity;
			int nextCapacity = well.nextLevelCapacity;
			Transform bonus = _stats.GetChild(0);
			UIController.DisplaySprite(typeof(Water), bonus.Find("Image").GetComponent<Image>());
			bonus.Find("Label").GetComponent<Text>().text = currentCapacity.ToString();
			Text upgradeLabel = bonus.Find("LabelUpgrade").GetComponent<Text>();
			// For example, capacity 10 with next capacity 15 shows "+5". The label is hidden when
			// the two capacities are equal.
			upgradeLabel.text = string.Format("+{0}", nextCapacity - currentCapacity);
			upgradeLabel.gameObject.SetActive(!(currentCapacity == nextCapacity));
			DisplayBonus(typeof(Time), nextBonuses, _stats.GetChild(1));
		} else {
			Type[] bonusesToShow = { typeof(Experience), typeof(Time) };
			for(int i = 0; i < bonusesToShow.Length; i++) {
				DisplayBonus(bonusesToShow[i], nextBonuses, _stats.GetChild(i));
			}
		}
	}

	void DisplayBonus(Type bonusType, List<Bonus> allBonuses, Transform row) {
		// The current bonus is looked up by building type and bonus type in the building's own
		// bonus collection. The next bonus comes from the list for the requested level.
		Bonus currentBonus = _building.bonuses.Find(_building.GetType(), bonusType);
		Bonus nextBonus = allBonuses.Find(b => b.bonusType == bonusType);
		// For example, 10% now and 10% on the next level clears nextBonus, so DisplayStat hides
		// the upgrade label.
		if(currentBonus != null && nextBonus != null && currentBonus.percentValue == nextBonus.percentValue) {  // do not show if next bonus is equal to current one
			nextBonus = null;
		}
		DisplayStat(bonusType, currentBonus, nextBonus, row.Find("Image").GetComponent<Image>(), row.Find("Label").GetComponent<Text>(), row.Find("LabelUpgrade").GetComponent<Text>());
	}

	void DisplayStat(Type bonusType, Bonus current, Bonus next, Image icon, Text status, Text upgrade) {
		string format;
		// Time bonuses shorten durations, so they use the clock icon and a minus sign. Every other
		// bonus type uses its own sprite and a plus sign.
		if(bonusType == typeof(Time)) {
			UIController.DisplaySprite("clock_icon", icon);
			format = "-{0}%";
		} else {
			format = "+{0}%";
			UIController.DisplaySprite(bonusType, icon);
		}
		status.text = current != null ? string.Format(format, current.percentValue.ToString()) : "----";
		upgrade.gameObject.SetActive(next != null);
		if(next != null) {
			// The label shows the difference: current 10 and next 25 give "+15%". Without a
			// current bonus the whole next value is shown, and the status label shows "----".
			int effect = current != null ? next.percentValue - current.percentValue : next.percentValue;
			upgrade.text = string.Format(format, effect.ToString());			
		}
	}

	void RefreshCards(int forLevel) {
		// Only the card at min(2, currentLevel) is shown. Level 0 shows the first card, and level
		// 4 shows the third.
		int min = Mathf.Min(2, _building.currentLevel);
		for(int i = 0; i < _levelCards.Length; i++) {
			Transform card = _levelCards[i];
			if(i != min) {
				card.gameObject.SetActive(false);
				continue;
			}
			card.gameObject.SetActive(true);
			BuildingCollectible bCollectible = _building.GetCollectibleCards()[i];
			CollectibleListItem item = card.GetComponent<CollectibleListItem>();
			item.Decorate(bCollectible, bCollectible.IsRevealed(), false);
			item.GetCachedComponent<Text>("Unlocked/UnlockedLabel").gameObject.SetActive(false);
			item.GetCachedComponent<Text>("Unlocked/NewLabel").gameObject.SetActive(false);
			Animator animator = card.GetComponentInChildren<Animator>();
			// The card bounces only when its index equals forLevel and the building is ready for
			// level forLevel + 1. UpgradeAndClose runs before Building.Upgrade and passes
			// currentLevel + 1, so the index no longer matches and the card stops bouncing with
			// its scale reset.
			if(i == forLevel && _building.IsReadyForUpgrade(forLevel + 1)) {
				animator.enabled = true;
				animator.Play("CollectibleBounce2D");
			} else {
				animator.enabled = false;
				card.localScale = Vector3.one;
			}
		}
	}

	void StartUpgradeAnimations() {
		// Nothing happens unless Spend returns true, so the animation chain and the analytics log
		// start only after payment succeeds.
		if(_upgradePrice.Spend()) {
			_upgraded = true;
			SetUpgradeButtonEnabled(false);
			Transform card = _levelCards[_building.currentLevel];
			// The animator is turned off so the bounce no longer drives the card's scale while the
			// interpolator zooms it.
			card.GetComponent<Animator>().enabled = false;  // stop bouncing
			TransformInterpolator zoomIn = new TransformInterpolator(card, new DecelerateInterpolator(2f), 0.3f);
			zoomIn.onTransformationEnd = DropCard;
			// This scales the card up to 1.5 times its size. When that ends, DropCard runs.
			zoomIn.TransformScale(1.5f * Vector3.one, 0f);
			MyGameAnalytics.LogResourceSpend(_upgradePrice, MyGameAnalytics.RESOURCE_FLOW_WAY.BuildingUpgrade, _building.buildingName);			
		}
	}

	void DropCard() {
		if(_upgraded) {  // don't drop card if upgrade is not really performed, like when ressources are missing
			BuildingCollectible bCollectible = _building.GetCollectibleCards()[_building.currentLevel];
			Transform card = _levelCards[_building.currentLevel];
			// The card is scaled back to one. When that ends, UpgradeAndClose follows.
			TransformInterpolator liftUp = new TransformInterpolator(card, new AccelerateInterpolator(4f), 0.4f);
			liftUp.onTransformationEnd = UpgradeAndClose;
			liftUp.TransformScale(Vector3.one, 0f);
			// The glow prefab path is built from the collectible type. It loads asynchronously, is
			// parented to the card and stopped, and is played only once liftUp has stopped
			// transforming. It is kept in _revealGlow so OnDismiss can return it to the pool.
			ObjectPool.GetObjectAsync<GameObject>("Prefabs/FX/" + bCollectible.GetCollectibleType() + "_UpgradeGlow", o => {
				o.SetActive(true);
				o.transform.SetParent(card, false);
				_revealGlow = o.GetComponent<ParticleSystem>();
				_revealGlow.Stop();
				RunWhen(_revealGlow.Play, () => !liftUp.isTransforming, 0f);
			});
		}
	}

	void UpgradeAndClose() {
		if(_upgraded) {
			SoundManager.instance.Play("cardRevealUnlocked");
			Shake();
			RefreshStars(_building.currentLevel);
			// The level has not been raised yet, so passing currentLevel + 1 stops the bounce on
			// the visible card.
			RefreshCards(_building.currentLevel + 1);
			RefreshBonuses(_building.currentLevel + 1);
			// Dismiss is scheduled, and OnDismiss then applies the actual upgrade.
			Invoke(Dismiss, 1.5f);
		}
	}

	protected override void OnDismiss() {
		base.OnDismiss();
		if(_revealGlow != null) {
			ObjectPool.DisposeComponent(_revealGlow, 0f);
			_revealGlow = null;
		}
		if(_upgraded) {  // only upgrade we `dismiss with parent` to see full upgrade
			// Only a paid upgrade also dismisses the parent panel, so the upgraded building is
			// left fully in view.
			SetDismissWithParent(true);
			_building.Upgrade();
			_upgraded = false;
		}
	}
}

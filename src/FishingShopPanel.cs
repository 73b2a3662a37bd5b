/*
 * Lists the fishing rods from FishingRegistry and fills each row through UpdateRow. A row shows
 * either locked info or the rod's stats, an upgrade button and an equip button whose status is
 * checked for the rod on the boat. Upgrading spends the price and upgrades the rod; equipping
 * hands the rod to the boat. Both then call Refresh, which redraws the rows.
 */
using UnityEngine;
using UnityEngine.UI;

public class FishingShopPanel : ListViewPanel
{
	protected override void Awake()
	{
		base.Awake();
		(base.transform as RectTransform).MakeIphoneXCompatible();
        // The info button opens the fishing rods hint panel with this panel as owner.
        Utils.SetListener(transform.Find("Panel/Header/InfoButton").GetComponent<Button>().onClick, (() => {
            UIController.instance.ShowFishingRodsHintPanel(this, false);
        }));
	}

	protected override void ApplyObject(object obj)
	{
		this.SetTitle(Utils.GetLocalized("Panel.FishingShop.Title"));
		base.ApplyObject(obj);
	}

	protected override System.Collections.IEnumerable GetList(object obj)
	{
		return FishingRegistry.instance.GetFishingRodsList();
	}

	protected override string GetRowPrefabName()
	{
		return "Prefabs/UI/Fishing/FishingProductShopItem";
	}

	protected override void OnCreateRow(ListItem row, object forObject)
	{
		// Rows are filled the same way on creation and on each update.
		this.UpdateRow(row);
	}

	protected override bool UpdateSelf()
	{
		return false;
	}

	protected override void UpdateRow(ListItem item)
	{
		FishingRod fishingRod = item.tagObject as FishingRod;
		ClickableCollectibleListItem cachedComponent = item.GetCachedComponent<ClickableCollectibleListItem>("CollectibleListItem");
		cachedComponent.Decorate(fishingRod, fishingRod.IsRevealed(), false);
		cachedComponent.indicator.progressBar.clampTextValue = false;
		// The progress indicator shows only for revealed rods below max level.
		bool flag = fishingRod.IsRevealed() && !fishingRod.isMaxLevel;
		cachedComponent.indicator.progressBar.gameObject.SetActive(flag);
		cachedComponent.indicator.gameObject.SetActive(flag);
		item.GetCachedComponent<Text>("CollectibleListItem/Unlocked/UnlockedLabel").gameObject.SetActive(false);
		bool flag2 = fishingRod.IsRevealed();
		bool flag3 = fishingRod.CanUpgrade();
		ToggleBar cachedComponent2 = item.GetCachedComponent<ToggleBar>("LevelPanel");
		// An unrevealed rod shows level 0 whatever its stored level.
		cachedComponent2.SetLevel((!flag2) ? 0 : fishingRod.level);
		// The toggle after the current level turns positive only when the rod can be upgraded.
		cachedComponent2.SetToggleColor(fishingRod.level, (!flag3) ? Color.white : Colors.POSITIVE);
		item.GetCachedComponent<Transform>("Stats").gameObject.SetActive(flag2);
		item.GetCachedComponent<Transform>("LockedInfo").gameObject.SetActive(!flag2);
		if (flag2)
		{
			// Current values come from Get…Bonus(0), upgrade values from Get…Bonus(level + 1).
			// Each upgrade label shows the difference of the rounded percentages: 0.12 and 0.18
			// give "+ 12%" and "+ 6%".
			int num = Mathf.RoundToInt(fishingRod.GetMassBonus(0) * 100f);
			int num2 = Mathf.RoundToInt(fishingRod.GetCatchabilityBonus(0) * 100f);
			int num3 = Mathf.RoundToInt(fishingRod.GetSpeedBonus(0) * 100f);
			item.GetCachedComponent<Text>("Stats/Mass/Label").text = string.Format("+ {0}%", num);
			item.GetCachedComponent<Text>("Stats/Catchability/Label").text = string.Format("+ {0}%", num2);
			// Speed is shown with a minus sign, unlike mass and catchability.
			item.GetCachedComponent<Text>("Stats/Speed/Label").text = string.Format("- {0}%", num3);
			int num4 = fishingRod.level + 1;
			item.GetCachedComponent<Text>("Stats/Mass/LabelUpgrade").text = string.Format("+ {0}%", Mathf.RoundToInt(fishingRod.GetMassBonus(num4) * 100f) - num);
			item.GetCachedComponent<Text>("Stats/Catchability/LabelUpgrade").text = string.Format("+ {0}%", Mathf.RoundToInt(fishingRod.GetCatchabilityBonus(num4) * 100f) - num2);
			item.GetCachedComponent<Text>("Stats/Speed/LabelUpgrade").text = string.Format("- {0}%", Mathf.RoundToInt(fishingRod.GetSpeedBonus(num4) * 100f) - num3);
			item.GetCachedComponent<Text>("Stats/Mass/LabelUpgrade").gameObject.SetActive(flag3);
			item.GetCachedComponent<Text>("Stats/Catchability/LabelUpgrade").gameObject.SetActive(flag3);
			item.GetCachedComponent<Text>("Stats/Speed/LabelUpgrade").gameObject.SetActive(flag3);
		}
		else
		{
			item.GetCachedComponent<Text>("LockedInfo/Text").text = Utils.GetLocalized("UI.UnlocksAtLevel", new object[]
			{
				fishingRod.GetMinLevel()
			});
		}
		ButtonTransitionAnimator buttonTransitionAnimator = item.GetCachedComponent<ButtonTransitionAnimator>("UpgradeButton");
		// The button appears for every revealed rod but is clickable and pulsing only when
		// CanUpgrade is true.
		buttonTransitionAnimator.button.interactable = flag3;
		// SetListener is called on every update, with a delegate that captures this row's rod.
		Utils.SetListener(buttonTransitionAnimator.button.onClick, delegate
		{
			this.UpgradeRod(fishingRod);
		});
		buttonTransitionAnimator.SetPulseEnabled(flag3);
		buttonTransitionAnimator.gameObject.SetActive(flag2);
		// The price text is filled even when the button is hidden.
		item.GetCachedComponent<Text>("UpgradeButton/Image/PriceText").text = fishingRod.GetUpgradePrice().count.ToString();
		item.GetCachedComponent<Text>("UpgradeButton/Text").text = Utils.GetLocalized("UI.Upgrade");
		item.GetCachedComponent<Button>("EquipButton").gameObject.SetActive(flag2);
		Utils.SetListener(item.GetCachedComponent<Button>("EquipButton").onClick, delegate
		{
			this.EquipRod(fishingRod);
		});
		CheckableButton cachedComponent3 = item.GetCachedComponent<CheckableButton>("EquipButton/Status");
		// Both interactable and isChecked take the equipped state, so only the status of the
		// equipped rod is interactive.
		bool flag4 = GameController.boat.fishingBoat.IsRodEquipped(fishingRod);
		CheckableButton checkableButton = cachedComponent3;
		bool flag5 = flag4;
		cachedComponent3.interactable = flag5;
		checkableButton.isChecked = flag5;
	}

	private void UpgradeRod(FishingRod rod)
	{
		ProductCount upgradePrice = rod.GetUpgradePrice();
		// When the price cannot be spent the rod is not upgraded and the list is not refreshed.
		if (upgradePrice.Spend())
		{
			rod.Upgrade();
			this.Refresh();
		}
	}

	private void EquipRod(FishingRod rod)
	{
		GameController.boat.fishingBoat.EquipRod(rod);
		this.Refresh();
	}
}

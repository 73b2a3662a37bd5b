/*
 * Upgrade panel for a fishing sector on top of CapacityUpgradePanel. It shows the upgrade price,
 * the current time bonus, the bonus each level adds, and a level bar. At the last level it hides
 * the upgrade content and asks the parent panel to show the sector's fish instead. Each upgrade
 * raises capacity by one. UpgradeCapacity spends the price, then requests the ingredients and,
 * once they are granted, removes them, upgrades the sector, dismisses and refreshes the parent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FishingSectorUpgradePanel : CapacityUpgradePanel
{
	Text _priceText;

	ToggleBar _levelBar;

	Text _timeBonus;

	Text _timeBonusUpgrade;

	ToggleBar _fishBar;

	FishingSector _sector;

	ProductCount _upgradePrice;

	protected override void Awake()
	{
		base.Awake();
		this._priceText = this._buttonUpgrade.transform.Find("Image/PriceText").GetComponent<Text>();
		this._buttonUpgrade.transform.Find("Text").GetComponent<Text>().text = Utils.GetLocalized("UI.Upgrade");
		this._levelBar = base.transform.Find("Wrapper/Indicator/Level").GetComponent<ToggleBar>();
		this._timeBonus = base.transform.Find("Wrapper/Indicator/Stats/Time/Label").GetComponent<Text>();
		this._timeBonusUpgrade = base.transform.Find("Wrapper/Indicator/Stats/Time/LabelUpgrade").GetComponent<Text>();
		this._fishBar = base.transform.Find("Wrapper/Fish").GetComponent<ToggleBar>();
	}

	protected override void ApplyObject(object obj)
	{
		// _sector is set before the base call because GetCapacity and GetUpgradedCapacity read it.
		this._sector = (obj as FishingSector);
		base.ApplyObject(obj);
		this._upgradePrice = this._sector.GetUpgradePrice();
		this._priceText.text = this._upgradePrice.count.ToString();
		bool flag = this._sector.IsFurtherUpgradePossible();
		bool flag2 = this._sector.IsReadyForUpgrade();
		Bonus bonus = this._sector.bonuses.Find(this._sector.GetType(), typeof(Time));
		// With no matching time bonus the label shows "-".
		this._timeBonus.text = ((bonus == null) ? "-" : string.Format("-{0}%", bonus.percentValue));
		this._timeBonusUpgrade.gameObject.SetActive(flag);
		// The cast truncates: a timeBonusPerLevel of 0.155 shows "-15%".
		this._timeBonusUpgrade.text = string.Format("-{0}%", (int)(this._sector.timeBonusPerLevel * 100f));
		this._levelBar.SetLevel(this._sector.currentLevel);
		this._content.gameObject.SetActive(flag);
		this._fishBar.gameObject.SetActive(!flag);
		if (flag)
		{
			// The toggle at index currentLevel marks the next level, coloured positive only when
			// the sector is ready for upgrade.
			this._levelBar.SetToggleColor(this._sector.currentLevel, (!flag2) ? Color.white : Colors.POSITIVE);
			this._upgradeToText.text = Utils.GetLocalized("UI.UpgradeToLevel", new object[]
			{
				this._sector.currentLevel + 1
			});
		}
		else
		{
			// At the last level there is no next toggle, so the last filled one is coloured white;
			// _parent must be a FishingSectorInfoPanel here.
			this._levelBar.SetToggleColor(this._sector.currentLevel - 1, Color.white);
			(this._parent as FishingSectorInfoPanel).DisplayFishInSector(this._fishBar);
		}
	}

	protected override int GetCapacity()
	{
		return this._sector.capacity;
	}

	protected override string GetCapacityIconName()
	{
		return "fish_icon";
	}

	protected override int GetUpgradedCapacity()
	{
		return this.GetCapacity() + 1;
	}

	protected override void UpgradeCapacity()
	{
		// The price is spent before the ingredient check; if Spend fails nothing else happens.
		if (this._upgradePrice.Spend())
		{
			List<Ingredient> upgradeIngredients = this._sector.GetUpgradeIngredients();
			IngredientsManager.TryToUseIngredients(this, upgradeIngredients, delegate
			{
				RecipesManager.RemoveIngredientsFromStorage(upgradeIngredients);
				this._sector.Upgrade();
				this.Dismiss();
				this._parent.Refresh();
			});
		}
	}
}

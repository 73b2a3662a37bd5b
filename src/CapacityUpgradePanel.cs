/*
 * Base panel for upgrading a building's capacity. Subclasses supply the current and upgraded
 * capacity, the icon name and the upgrade action, while this class fills the indicator text, the
 * upgrade button and one list row per upgrade ingredient. ApplyObject expects a Building. After an
 * ingredient is bought with gems the panel calls Refresh, and it refreshes its parent too once the
 * building is ready to upgrade.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public abstract class CapacityUpgradePanel : Panel
{
    protected Transform _content;
    protected Button _buttonUpgrade;
    protected Text _upgradeToText;

    private Text _capacityStat;
    private Text _capacityUpgradeStat;
    private Image _capacityIcon;
    private Building _building;

    protected override void Awake()
    {
        base.Awake();
        _content = transform.Find("Wrapper/Content");
        _buttonUpgrade = transform.Find("Wrapper/Content/UpgradeButton").GetComponent<Button>();
        Utils.SetListener(_buttonUpgrade.onClick, UpgradeCapacity);
        _upgradeToText = transform.Find("Wrapper/Indicator/Text").GetComponent<Text>();
        _capacityStat = transform.Find("Wrapper/Indicator/Stats/Capacity/Label").GetComponent<Text>();
        _capacityUpgradeStat = transform.Find("Wrapper/Indicator/Stats/Capacity/LabelUpgrade").GetComponent<Text>();
        _capacityIcon = transform.Find("Wrapper/Indicator/Stats/Capacity/Image").GetComponent<Image>();
    }

    protected override void ApplyObject(object obj)
    {
        // With as, a non-Building gives null, but _building is used straight away below, so obj
        // must be a Building.
        _building = obj as Building;
        int capacity = GetCapacity();
        int upgradedCapacity = GetUpgradedCapacity();

        _capacityStat.text = capacity.ToString();
        UIController.DisplaySprite(GetCapacityIconName(), _capacityIcon);

        bool furtherUpgrade = _building.IsFurtherUpgradePossible();
        // At the last level the text shows the current level instead of the target capacity, and
        // the "+n" stat is hidden.
        if (furtherUpgrade)
        {
            _upgradeToText.text = string.Format(Utils.GetLocalized("Panel.StorageUpgrade.UpgradeTo"), upgradedCapacity);
        }
        else
        {
            _upgradeToText.text = Utils.GetLocalized("UI.Level", _building.currentLevel);
        }
        // A capacity of 50 upgrading to 75 shows "+25".
        _capacityUpgradeStat.text = string.Format("+{0}", upgradedCapacity - capacity);
        _capacityUpgradeStat.gameObject.SetActive(furtherUpgrade);

        _buttonUpgrade.interactable = _building.IsReadyForUpgrade();
        // The button pulses only while the upgrade can be started.
        _buttonUpgrade.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(_buttonUpgrade.interactable);

        SetTitle(string.Format(Utils.GetLocalized("Panel.StorageUpgrade.Title"), _building.buildingName));

        List<Ingredient> ingredients = _building.GetUpgradeIngredients();
        // Row i of _content is reused for ingredient i, so _content must already hold at least as
        // many children as there are ingredients; extra rows are left untouched.
        for (int i = 0; i < ingredients.Count; ++i)
        {
            var ingredient = ingredients[i];
            ListItem item = _content.GetChild(i).GetComponent<ListItem>();
            UIController.DisplaySprite(ingredient.type, item.GetCachedComponent<Image>("Image"));
            RushButton rush = item.GetCachedComponent<RushButton>("RushButton");
            Text quantity = item.GetCachedComponent<Text>("Text");
            Ingredient.FormatQuantity(ingredient, quantity);

            // The rush price is the missing count times the product's gem value: 3 missing at 5
            // gems each costs 15.
            rush.rushPriceAmount = ingredient.MissingCount() * ingredient.product.GetGemsValue().count;
            bool canSpend = ingredient.CanSpend();
            // A row shows either the rush button or the check mark, depending on whether the
            // ingredient can already be spent.
            rush.gameObject.SetActive(!canSpend);
            item.GetCachedComponent<Image>("Check").gameObject.SetActive(canSpend);
            // ingredient is declared inside the loop, so each closure keeps its own row's
            // ingredient.
            rush.onRush = (price) =>
            {
                MyGameAnalytics.LogResourceSpend(price, MyGameAnalytics.RESOURCE_FLOW_WAY.BuildingUpgrade);
                OnIngredientPurchased(ingredient);
            };
            item.onTooltip = (li) => { Tooltip.Show(li.transform as RectTransform, ingredient.product.GetName(), ingredient.product.GetDescription(), null); };
        }
    }

    private void OnIngredientPurchased(Ingredient ingredient)
    {
        Storage.ForType(ingredient.type).AwakeForceMode();
        (new ProductCount(ingredient.type, ingredient.MissingCount())).CollectAndAnimate();
        Refresh();
        if (_building.IsReadyForUpgrade())
        {
            _parent.Refresh();
        }
    }

    protected abstract void UpgradeCapacity();
    protected abstract int GetCapacity();
    protected abstract int GetUpgradedCapacity();
    protected abstract string GetCapacityIconName();
}

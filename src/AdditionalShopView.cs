/*
 * Builds the coins-and-chests shop tab, with six fixed offers that each trade a price for either a
 * treasure chest or an amount of coins. Awake creates the offers and binds each one to the child
 * button at the same index. ApplyObject then stores the host panel in a static field, which the
 * purchase path reads to dismiss that panel. Chest offers spend the price only after a
 * confirmation dialog, while coin offers spend and pay out at once.
 */
using SmartLocalization;
using System;
using UnityEngine;
using UnityEngine.UI;

public class AdditionalShopView : View
{
    /// <summary>
    /// One offer holds the price, the reward type and amount, and an optional action that delivers
    /// the reward. A null action makes Buy pay the reward out directly.
    /// </summary>
    private class BonusShopItem
    {
        public string name;
        public ProductCount price;
        public Pair<Type, int> reward;
        public Action<Pair<Type, int>> clickAction;

        public BonusShopItem(string name, ProductCount price, Pair<Type, int> reward, Action<Pair<Type, int>> clickAction)
        {
            this.name = name;
            this.price = price;
            this.reward = reward;
            this.clickAction = clickAction;
        }

        /// <summary>
        /// With an action, the price is spent only inside the dialog's confirm callback, which
        /// returns true when Spend succeeded and false otherwise, so a failed spend delivers and
        /// logs nothing. Without an action, Spend runs at once, and on success the reward is
        /// granted, logged and the panel dismissed.
        /// </summary>
        public void Buy()
        {
            if(clickAction != null)
            {
                // Chest offers open only while the current player is the local player; otherwise a
                // toast tells them to go back to the farm.
                if (GameController.playerManager.IsCurrentPlayerMe())
                    UIController.instance.ShowTreasureChestContentPanel(reward.value1, price, _parent, delegate(AlertDialog e)
                    {
                        if (price.Spend())
                        {
                            clickAction(reward);
                            MyGameAnalytics.LogResourceSpend(price, MyGameAnalytics.RESOURCE_FLOW_WAY.ExchangeForChestOrCoins, name);
                            return true;
                        }
                        return false;
                    });
                else
                    UIController.ShowToastMessage(Utils.GetLocalized("UI.GoBackToFarm"));
            }
            else
            {
                if (price.Spend())
                {
                    // Rebuilds the reward as a product count, for example Coins with the
                    // configured pack amount, so it can be collected with its animation.
                    var givingItem = new ProductCount(reward.value1, reward.value2);
                    givingItem.CollectAndAnimate();
                    MyGameAnalytics.LogResourceSpend(price, MyGameAnalytics.RESOURCE_FLOW_WAY.ExchangeForChestOrCoins, name);
                    _parent.Dismiss();
                }
            }
        }
    }
    Currency _currency;
    Button[] _currencyButtons;
    BonusShopItem[] _bonusItems;
    /// <summary>
    /// Being static, this is shared by every instance and holds the most recently applied panel.
    /// Buy needs ApplyObject to have set it first.
    /// </summary>
    static Panel _parent;

    public void Awake()
    {
        // Entry i is bound to the i-th button found under this view, so chests and coin packs
        // alternate in the order laid out here. Chest prices come from the chest manager, and coin
        // pack prices and amounts come from general game parameters.
        _bonusItems = new[]
        {
            new BonusShopItem("IAP_CHEST_SILVER", TreasureChestsManager.GetTreasureChestPrice(typeof(TreasureChestSilver)),
                new Pair<Type, int>(typeof(TreasureChestSilver), 1),
                delegate(Pair<Type, int> pc)
                {
                    GameController.home.SpawnTreasureChest(pc.value1);
                    _parent.Dismiss();
                }),
            new BonusShopItem("IAP_COINS_PACK1", new ProductCount(typeof(Gems), Params.GetGeneralGameParam<int>("IAP_COINS_PACK1_PRICE")),
                new Pair<Type, int>(typeof(Coins), Params.GetGeneralGameParam<int>("IAP_COINS_PACK1_AMOUNT")), null),

            new BonusShopItem("IAP_CHEST_GOLDEN", TreasureChestsManager.GetTreasureChestPrice(typeof(TreasureChestGold)),
                new Pair<Type, int>(typeof(TreasureChestGold), 1),
                delegate(Pair<Type, int> pc)
                {
                    GameController.home.SpawnTreasureChest(pc.value1);
                    _parent.Dismiss();
                }),

            new BonusShopItem("IAP_COINS_PACK2", new ProductCount(typeof(Gems), Params.GetGeneralGameParam<int>("IAP_COINS_PACK2_PRICE")),
                new Pair<Type, int>(typeof(Coins), Params.GetGeneralGameParam<int>("IAP_COINS_PACK2_AMOUNT")), null),

            new BonusShopItem("IAP_CHEST_PURPLE", TreasureChestsManager.GetTreasureChestPrice(typeof(TreasureChestPurple)),
                new Pair<Type, int>(typeof(TreasureChestPurple), 1),
                delegate(Pair<Type, int> pc)
                {
                    GameController.home.SpawnTreasureChest(pc.value1);
                    _parent.Dismiss();
                }),
            new BonusShopItem("IAP_COINS_PACK3", new ProductCount(typeof(Gems), Params.GetGeneralGameParam<int>("IAP_COINS_PACK3_PRICE")),
                new Pair<Type, int>(typeof(Coins), Params.GetGeneralGameParam<int>("IAP_COINS_PACK3_AMOUNT")), null),
        };
        
        // There must be at least as many buttons as offers, because the loop below indexes this
        // array by each offer's position.
        _currencyButtons = GetComponentsInChildren<Button>();
        _currency = Currency.Coins;

        for (var i = 0; i < _bonusItems.Length; i++)
        {
            var item = _bonusItems[i];
            SetupCurrencyButton(_currencyButtons[i], item, i);
        }
    }

    void SetupCurrencyButton(Button item, BonusShopItem bonusShopItem, int index)
    {
        // A chest reward shows the chest type's localized name and hides the price block. Any
        // other reward shows its amount and the price count.
        if (typeof(TreasureChest).IsAssignableFrom(bonusShopItem.reward.value1))
        {
            item.transform.Find("Amount").GetComponent<Text>().text = LanguageManager.Instance.GetTextValue(bonusShopItem.reward.value1.ToString());
            item.transform.Find("Price").gameObject.SetActive(false);
        }
        else
        {
            item.transform.Find("Amount").GetComponent<Text>().text = bonusShopItem.reward.value2.ToString();
            item.transform.Find("Price/Text").GetComponent<Text>().text = bonusShopItem.price.count.ToString();
        }

        var button = item.GetComponent<Button>();
        // Each button calls Buy on its own offer.
        Utils.SetListener(button.onClick, bonusShopItem.Buy);
    }

    protected override void ApplyObject(object obj)
    {
        // The tab's object is the host panel, since CurrencyShopPanel passes itself to every tab.
        _parent = (Panel)obj;
        _parent.SetTitle(LanguageManager.Instance.GetTextValue("Panel.IAP.CoinsAndChests"));
    }
}

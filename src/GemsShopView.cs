/*
 * Fills the gems tab with one button for each gem pack the store offers. ApplyObject asks the
 * store for the gem items and binds each one to the child button at the same index. It sets the
 * button's sprite, amount and localized price, plus a click handler. That handler passes the item
 * to the enclosing CurrencyShopPanel, which shows loading and starts the store purchase.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class GemsShopView : View
{
    Currency _currency;
    Button[] _currencyButtons;
    IAPSaleManager _saleManager;
    
    public void Awake()
    {
        _currency = Currency.Gems;
        // Buttons are matched to store items by position, so there must be at least as many
        // buttons as GetItemsForPurchase returns.
        _currencyButtons = GetComponentsInChildren<Button>();
    }
    
    void BuyCurrencyItem(VirtualItem virtualItem)
    {
        // The purchase flow lives in the parent panel, so this view has to sit under a
        // CurrencyShopPanel.
        GetComponentInParent<CurrencyShopPanel>().BuyItem(virtualItem);
    }

    protected override void ApplyObject(object obj)
    {
        _saleManager = GameController.store.saleManager;

        (obj as Panel).SetTitle(Utils.GetLocalized("Panel.IAP.GemsPacks"));
        // Only items for the currency set in Awake, which is gems, are listed.
        List<VirtualItem> goods = GameController.store.GetItemsForPurchase(_currency);

        for (var i = 0; i < goods.Count; i++)
        {
            VirtualItem item = goods[i];
            SetupCurrencyButton(_currencyButtons[i], item, i);
        }
    }

    private void SetupCurrencyButton(Button item, VirtualItem virtualItem, int index)
    {
        //Sprite
        UIController.DisplaySprite(virtualItem.id, item.transform.Find ("CurrencyItem").GetComponent<Image> ());
        // The currency icon sprite is looked up by the currency's name.
        UIController.DisplaySprite(_currency.ToString(), item.transform.Find("CurrencyIcon").GetComponent<Image>());

        var txtCurrency = item.transform.Find("Amount").GetComponent<Text>();
        txtCurrency.text = virtualItem.amount.ToString();

        var sale = false;

        // With sale false, PriceOnSale is hidden and the regular Price block shows the store's
        // localized price string.
        item.transform.Find("PriceOnSale").gameObject.SetActive(sale);
        item.transform.Find("Price").gameObject.SetActive(!sale);

        if(sale)
        {
            float newPrice = virtualItem.price / _saleManager.activeSale.priceDrop;
            newPrice = Utils.RoundPrice99(newPrice);

            string newPriceLocalized = ToSafeString(newPrice, virtualItem.priceLocalized);
            string originalPrice = ToSafeString(virtualItem.price, virtualItem.priceLocalized);

            string oldPriceLocalized = virtualItem.priceLocalized.Replace (originalPrice, newPriceLocalized);

            item.transform.Find("PriceOnSale/Old").GetComponent<Text>().text = oldPriceLocalized;
            item.transform.Find("PriceOnSale/New").GetComponent<Text>().text = virtualItem.priceLocalized;
        }
        else
        {
            item.transform.Find("Price/Text").GetComponent<Text>().text = virtualItem.priceLocalized;
        }

        var button = item.GetComponent<Button>();

        // The delegate captures this button's own item, so each button buys its own pack.
        Utils.SetListener(button.onClick, delegate { BuyCurrencyItem(virtualItem); });

        // The fourth and sixth buttons (indices 3 and 5) get localized Popular and Bargain
        // ribbons; the others keep the ribbon text from the prefab.
        if (index == 3)
        {
            item.transform.Find("Ribbon/Text").GetComponent<Text>().text = Utils.GetLocalized("UI.Popular");
        }
        else if (index == 5)
        {
            item.transform.Find("Ribbon/Text").GetComponent<Text>().text = Utils.GetLocalized("UI.Bargain");
        }
    }

    string ToSafeString(float price, string localized)
    {
        var convert = price.ToString();
        if(localized.Contains(","))
        {
            convert = convert.Replace(".", ",");
        }
        else if(localized.Contains("."))
        {
            convert = convert.Replace(",", ".");
        }
        return convert;
    }
}

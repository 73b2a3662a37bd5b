using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The purchase stand-in answers unpaid; the game's purchase ends in its failure path.
/// </summary>
public class PurchaseTests : GameWorld
{
    [Fact]
    public void BuyingAGemPackEndsInTheFailureAlertWithNothingGranted()
    {
        StartGame();
        StoreInventory store = GameController.store;
        int gems = new Gems().GetStorageCount();
        var answers = new List<PurchaseEventArgs>();
        store.purchaseCallback += answers.Add;

        UIController.instance.ShowCurrencyShopPanel(Currency.Gems);
        HostScene.Wait(1f);
        CurrencyShopPanel shop = Assert.IsType<CurrencyShopPanel>(Panel.current);
        // What the gems tab's buy button does.
        shop.BuyItem(store.GetItem(StoreInventory.gemsPack1));
        HostScene.Wait(1f);

        Assert.Equal(new PurchaseEventArgs[] { null }, answers);
        Assert.Equal(gems, new Gems().GetStorageCount());
        Assert.False(shop.IsShowing());
        AlertDialog alert = Assert.IsType<AlertDialog>(Panel.current);
        string unable = Utils.GetLocalized("Panel.IAP.UnableToPurchase");
        Assert.Contains(alert.GetComponentsInChildren<Text>(true), t => t.text == unable);

        // A purchase the store delivers (its test hook) still meets the game's receipt check.
        Assert.Equal(PurchaseProcessingResult.Complete, UnityPurchasing.TestApprovePurchase(StoreInventory.gemsPack1));
        Assert.Equal(new PurchaseEventArgs[] { null, null }, answers);
        Assert.Equal(gems, new Gems().GetStorageCount());
    }
}

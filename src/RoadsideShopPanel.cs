/*
 * Shows a roadside shop's boxes as list rows and handles taps on them, both in the player's own
 * shop and in someone else's. Show subscribes to the shop's onUpdate and captures the current
 * player; ApplyObject loads the boxes; each shop update refreshes the list; OnDismiss clears the
 * boxes and unsubscribes. A row is drawn as an expand button, a filled box with product, price and
 * sold state, or an empty box. In the player's own shop a click creates, collects or cancels a
 * sale; in another shop it buys the item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class RoadsideShopPanel : ListViewPanel
{

    /// <summary>
    /// Player whose shop is open, captured in Show; compared with the logged-in player to tell the
    /// player's own shop from a visited one.
    /// </summary>
    Player _player;
    /// <summary>
    /// Index of the last clicked row; OnSaleCreated reads it later because the sale creator
    /// callback receives only the item.
    /// </summary>
    int _currentBoxIndex;
    RoadsideShop _shop;
    List<ShopBox> _boxes = new List<ShopBox>();

    public RoadsideShopPanel() : base()
    {
    }


    public override View Show (object obj, Transform parent)
    {
        _shop = obj as RoadsideShop;
        // Removing before adding keeps the handler registered once when the same shop is shown
        // again.
        _shop.onUpdate -= OnShopUpdate;
        _shop.onUpdate += OnShopUpdate;
        _player = GameController.playerManager.currentPlayer;

        return base.Show (obj, parent);
    }

    protected override void ApplyObject (object obj)
    {
        SetTitle (Utils.GetLocalized("Building.MyRoadsideShop"));

        _boxes = (obj as RoadsideShop).GetBoxes();

        base.ApplyObject (obj);
    }

    protected override bool UpdateSelf ()
    {
        return false;
    }

    protected override void OnDismiss ()
    {
        base.OnDismiss ();

        // Unsubscribing here pairs with Show, so a dismissed panel is no longer refreshed by later
        // shop updates.
        _boxes.Clear();
        _shop.onUpdate -= OnShopUpdate;
    }

    private void OnShopUpdate(RoadsideShop shop)
    {
        Refresh ();
    }
        

    void OnSaleCreated (RoadShopItem item)
    {
        // The box index comes from the clicked row, so the new sale lands in the box the player
        // tapped.
        item.boxIndex = _currentBoxIndex;             
        (_shop as MyRoadsideShop).Sell (item);
    }

    bool IsSelfShop()
    {
        // True when the shop's player matches playerManager.player; this decides whether clicks
        // manage sales or buy items.
        return _player.id.Equals (GameController.playerManager.player.id);
    }

    bool HasValidState()
    {
        // False when the current player is null or differs from the player captured in Show, which
        // makes clicks close the panel.
        return GameController.playerManager.currentPlayer != null && _player.id == GameController.playerManager.currentPlayer.id;
    }

    void ExpandShop(ProductCount price)
    {
        // Expanding needs the server; without it an offline alert is shown and the panel closes
        // instead of buying.
        if (!BackendManager.instance.IsServerAvailable()) {
            UIController.instance.ShowOfflineAlert ();
            Dismiss ();
            return;
        }
        MyRoadsideShop manager = _shop as MyRoadsideShop;
        manager.BuyAnotherShoppingBox (price);
    }

    protected override IEnumerable GetList (object obj)
    {
        return _boxes;
    }

    protected override string GetRowPrefabName ()
    {
        return "Prefabs/UI/RoadsideShop/ShopBox";
    }

    protected override void OnCreateRow (ListItem row, object forObject)
    {
        UpdateRow (row);
    }

    protected override void UpdateRow (ListItem item)
    {
        // tagObject holds the ShopBox from the list returned by GetList.
        ShopBox shopbox = (ShopBox)item.tagObject;
        // Extender rows hide the box and show only the expand button; every other row does the
        // reverse.
        item.GetCachedComponent<Transform>("Box").gameObject.SetActive (!shopbox.isExtender);

        RushButton expandButton = item.GetCachedComponent<RushButton> ("ExpandButton");
        expandButton.gameObject.SetActive(shopbox.isExtender);
        if (shopbox.isExtender) {
            expandButton.useConfirmablePrice = true;
            // The price is read on each row update, so the button always shows the current
            // next-box price.
            expandButton.rushPriceAmount = (_shop as MyRoadsideShop).GetNextShoppingBoxPrice();
            expandButton.onRush = ExpandShop;
        }
        else if (shopbox.item != null && !Utils.IsEmpty(shopbox.item.type)) {
            // The item type is stored as a string and resolved to a Type here for its sprite, name
            // and description.
            Type type = Type.GetType (shopbox.item.type);
            Selectable productImage = item.GetCachedComponent<Selectable> ("Box/Image");
            productImage.gameObject.SetActive(true);
            UIController.DisplaySprite(type, productImage.targetGraphic as Image);
            // Items above the farm level are locked: an item needing level 12 at farm level 10
            // gets a non-interactable image and the unlock-level tooltip.
            productImage.interactable = shopbox.item.requiredLevel <= GameController.farmLevel;
            if (productImage.interactable)
                item.onTooltip = (li) => Tooltip.Show(li.transform as RectTransform, Product.GetName(type), Product.GetDescription(type), null, type);
            else 
            {
                string descr = string.Format(LanguageManager.Instance.GetTextValue ("UI.UnlocksAtLevel"), shopbox.item.requiredLevel);
                item.onTooltip = (li) => Tooltip.Show(li.transform as RectTransform, Product.GetName(type), descr, null);
            }
            item.GetCachedComponent<Text> ("Box/Image/Text").text = shopbox.item.quantity.ToString ();
            // Coins show while unsold and the Sold label while sold, so exactly one of the two is
            // visible.
            item.GetCachedComponent<Image> ("Box/Coins").gameObject.SetActive (!shopbox.item.isSold);
            item.GetCachedComponent<Text> ("Box/Coins/Text").text = shopbox.item.price.ToString ();
            item.GetCachedComponent<Text> ("Box/Sold").gameObject.SetActive (shopbox.item.isSold);
            item.GetCachedComponent<Text> ("Box/Sold").text = Utils.GetLocalized("UI.Sold!");
        } else { 
            // An item with an empty type counts as empty in ShopBox.isEmpty; it is logged and
            // drawn as an empty box.
            if (shopbox.item != null && Utils.IsEmpty(shopbox.item.type))
            {
                Debug.LogError("Item object exists, but no type field!");
            }
            item.GetCachedComponent<Selectable> ("Box/Image").gameObject.SetActive (false);
            item.GetCachedComponent<Image> ("Box/Coins").gameObject.SetActive (false);
            item.GetCachedComponent<Text> ("Box/Sold").gameObject.SetActive (false);
        }
    }

    public override void OnItemClick (ListItem item)
    {
        // Offline blocks clicks unless the shop sets ignoreBackendState.
        if (!BackendManager.instance.IsServerAvailable() && !_shop.ignoreBackendState) {
            UIController.instance.ShowOfflineAlert ();
            Dismiss ();
            return;
        }
        if (!HasValidState()) {
            Dismiss ();
            return;
        }

        base.OnItemClick (item);

        // Stored before the branches so OnSaleCreated can use it once the sale creator returns.
        _currentBoxIndex = item.index;
        ShopBox box = item.tagObject as ShopBox;
        if (IsSelfShop ()) {
            if (box.isEmpty) {
                // An empty extender opens nothing here; expansion goes through its expand button's
                // onRush.
                if (box.isExtender)
                    return;

                UIController.instance.ShowSaleCreatorPanel (OnSaleCreated, this);
                
            } else if (box.item.isSold) {
                // A sold item pays the owner coins equal to its price before the sale is
                // completed.
                Reward reward = new Reward (new ProductCount[] {}).SetCoins (box.item.price);
                reward.Collect ();
                (_shop as MyRoadsideShop).CompleteSale (box.item);
            } else {
                UIController.instance.ShowCancelSaleDialog(
                    this, 
                    (_shop as MyRoadsideShop).GetCancelPrice(),
                    delegate(AlertDialog sender) {
                        // The dialog's result is whatever CancelSale returns for this box's item.
                        return (_shop as MyRoadsideShop).CancelSale(box.item);
                    });
            }
        } else if (!box.isEmpty && !box.item.isSold && box.item.requiredLevel <= GameController.farmLevel) { 
            ProductCount price = box.item.GetPrice ();
            ProductCount product = box.item.GetProductToSell ();
            // CanCollect runs first and && short-circuits, so coins are spent only when the
            // product fits in storage; a failed Spend with room left shows no alert here.
            if (product.CanCollect() && price.Spend ())
            {
                product.CollectAndAnimate();
                _shop.Buy(box.item);
            }
            else if (!product.CanCollect())
            {
                UIController.instance.ShowStorageFullAlert(product);
            }
        }
    }
}

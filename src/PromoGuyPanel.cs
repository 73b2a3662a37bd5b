/*
 * Shows a world-space promo offer with two discounted items, either treasure chests or decorations
 * depending on the stand's active promo, and lets the player buy one of them. ApplyObject takes a
 * PromoGuyEvent, writes the welcome text and discount badge, and calls DisplayItem for the first
 * two items. DisplayItem prices each item, wires its buy button and loads a 3D model, which
 * DisplayObject scales and moves onto the panel's layer. BuyItem spends the discounted price and
 * grants the item. ClearItemModel returns models to the pool with their old layer, and LazyUpdate
 * keeps the countdown text current.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class PromoGuyPanel : WorldSpacePanel {
    PromoGuyEvent          _promoEvent;
    Animator   _promoGuyModel;
    TextSpeechAnimator _intro;
    ListItem   _item1Container;
    ListItem   _item2Container;
    Text       _counter;
    Text       _discountBadge;
    string     _description;
    string     _promoItemsName;
    /// <summary>
    /// Stays false until the first ApplyObject; after that the welcome text is set at once instead
    /// of being animated again.
    /// </summary>
    bool       _shown;
    bool       _decorationsPromo;
    /// <summary>
    /// Layer the displayed model had before it was moved to _panelLayer; ClearItemModel restores it
    /// before pooling.
    /// </summary>
    int        _previousItemsLayer;
    int        _panelLayer;

    protected override void Awake() {
        base.Awake();

        _panelLayer         = LayerMask.NameToLayer("UI3D");
        // Each Find path must exist under this panel, because Transform.Find returns null for a
        // missing child and the GetComponent call would then throw.
        _intro              = transform.Find("Wrapper/Description").GetComponent<TextSpeechAnimator>();
        _item1Container     = transform.Find("Wrapper/Item1").GetComponent<ListItem>();
        _item2Container     = transform.Find("Wrapper/Item2").GetComponent<ListItem>();
        _discountBadge      = transform.Find("Wrapper/SaleBadge/Text").GetComponent<Text>();
        _counter            = transform.Find("Wrapper/Header/Counter/Text").GetComponent<Text>();
        _promoGuyModel      = transform.Find("Wrapper/PromoGuy/PromoGuy").GetComponentInChildren<Animator>();
        transform.Find("Wrapper/Header/Label")
            .GetComponent<Text>().text =
            Utils.GetLocalized("Panel.ChooseOne");
        transform.Find("Wrapper/Or")
            .GetComponent<Text>().text =
            Utils.GetLocalized("Panel.Or");
    }

    protected override void ApplyObject(object obj) {
        _promoEvent = (PromoGuyEvent)obj;

        // The promo kind comes from the stand's current active promo, not from the passed event.
        // It must be set here, before DisplayItem, which branches on it for pricing and model
        // loading.
        _decorationsPromo = GameController.promoGuyStand.eventController.activePromo.IsDecorationsPromo();
        _promoItemsName   = !_decorationsPromo ? Utils.GetLocalized("Product.TreasureChests") : Utils.GetLocalized("Product.Decorations");
        // The welcome format gets the localized product-group name as its first argument and the
        // discount percent as its second.
        _description      = string.Format(Utils.GetLocalized("PromoGuy.Welcome"), _promoItemsName, _promoEvent.discount);

        _promoGuyModel.gameObject.SetActive(true);
        _promoGuyModel.Play("ImpatientAnim2");

        if (_shown) {
            _intro.text.text = _description;
        } else {
            _intro.Animate(_description);
        }
        _discountBadge.text = $"-{_promoEvent.discount}%";
        // Only items[0] and items[1] are shown, so the event needs at least two items. The
        // discount is passed as a fraction: 30 becomes 0.3.
        DisplayItem(_item1Container, _promoEvent.items[0], _promoEvent.discount / 100f);
        DisplayItem(_item2Container, _promoEvent.items[1], _promoEvent.discount / 100f);

        _shown = true;
    }

    void DisplayItem(ListItem container, Type itemType, float discount) {
        var price =
            !_decorationsPromo ?
                TreasureChestsManager.GetTreasureChestPrice(itemType) :
                    Shop.GetPrice(itemType);
         // Example: a price of 45 at a 30% discount gives 45 * 0.7 = 31.5, which Mathf.RoundToInt
         // rounds to the even 32. The product type stays the same.
         var discountPrice = new ProductCount(price.product, Mathf.RoundToInt(price.count * (1 - discount)));
        var wrapper = container.GetCachedComponent<Transform>("Wrapper");
        // The buy handler captures this item's type and discounted price, so each ApplyObject
        // rebinds the button to the current offer.
        Utils.SetListener(container.GetCachedComponent<Button>("BuyButton").onClick, () => BuyItem(itemType, discountPrice));
        container.GetCachedComponent<Text>("BuyButton/Text").text = discountPrice.count.ToString();
        container.GetCachedComponent<Text>("OldPrice/Text").text = price.count.ToString();
        container.GetCachedComponent<Text>("ItemName").text = Utils.GetTypeName(itemType);
        // Any model left from the previous offer is pooled before the new one loads asynchronously
        // into the same wrapper.
        ClearItemModel(container);
        if (_decorationsPromo) {
            ObjectPool.GetObjectAsync(Prefabs.GetDecoration(itemType), obj => {
                DisplayObject(wrapper, obj);
            });
        } else {
            TreasureChest.Spawn(itemType, chest => {
                DisplayObject(wrapper, chest.gameObject);
            });
        }
    }

    void DisplayObject(Transform container, GameObject obj) {
        Utils.PhysicsSyncTransforms();
        var bounds = Utils.GetBounds(obj);

        // Normalizes the canvas scale factor against a 640x600 reference area. On a 1280x1200
        // screen the area ratio is 4 and its root is 2, so a scaleFactor of 2 gives a pixelSize of
        // 1.
        var pixelSize = canvas.scaleFactor / Mathf.Sqrt(Screen.width * Screen.height / (640.0f * 600.0f));
        // Scales the wrapper so that the model's bounds diagonal maps to 168 divided by pixelSize.
        // With a pixelSize of 1 and a diagonal of 2, the scale is 84.
        container.localScale = Vector3.one * 168 / pixelSize / bounds.Diagonal();
        obj.transform.SetParent(container, false);
        // Overwritten by each displayed model, so it holds the layer of whichever model loaded
        // last.
        _previousItemsLayer = obj.layer;
        Utils.SetLayerRecursively(obj, _panelLayer);
        // Moves the model down by half its measured height, in the wrapper's scaled local units.
        obj.transform.localPosition = Vector3.down * bounds.size.y / 2;
    }
    
    void BuyItem(Type type, ProductCount price) {
        // The promo is read again at purchase time. Spend is evaluated last, so nothing is charged
        // when the promo is gone or no longer ongoing.
        var promoGuyEvent = GameController.promoGuyStand.eventController.activePromo;
        if (promoGuyEvent != null && promoGuyEvent.isOngoing && price.Spend()) {
            if (_decorationsPromo) {
                var pi = new ProductCount(new PackedDecoration(type), 1);
                pi.CollectAndAnimate();
            } else {
                GameController.home.SpawnTreasureChest(type);
            }
            // The event controller is notified, the spend is logged and the panel is dismissed
            // only after a successful Spend; a failed spend leaves the panel open.
            GameController.promoGuyStand.eventController.OnItemBought();
            MyGameAnalytics.LogResourceSpend(price, MyGameAnalytics.RESOURCE_FLOW_WAY.PromoGuy, type.ToString());
            Dismiss();
        }
    }

    void ClearItemModel(ListItem item) {
        var wrapper = item.GetCachedComponent<Transform>("Wrapper");
        if (wrapper.childCount > 0) {
            // Only the first child is removed. It gets back the layer stored in
            // _previousItemsLayer before it returns to the pool.
            var lastChild = wrapper.GetChild(0).gameObject;
            Utils.SetLayerRecursively(lastChild, _previousItemsLayer);
            ObjectPool.Dispose(lastChild);
        }
    }

    protected override void OnDismiss() {
        ClearItemModel(_item1Container);
        ClearItemModel(_item2Container);
        _promoGuyModel.gameObject.SetActive(false);
        base.OnDismiss();
    }
    
    
    protected override void LazyUpdate() {
        base.LazyUpdate();
        // The countdown is rewritten on every lazy update from the event's remaining time.
        _counter.text = Utils.HoursMinutesAndSeconds(_promoEvent.timeLeft);
    }
}

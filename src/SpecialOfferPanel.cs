/*
 * Presents one time-limited discounted pack in a world-space panel, with a visitor character and a
 * content layout for that pack. ApplyObject reads the discount it is given and fills in the
 * prices, badge and countdown. It also turns on the layout and visitor that match the pack's item
 * id. The title is typed out with a speech animation on the first showing and set directly
 * afterwards. The buy button starts a store purchase, and the store callback subscribed in Awake
 * hides the loading state and dismisses the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class SpecialOfferPanel : WorldSpacePanel
{
    /// <summary>
    /// Set by ApplyObject. LazyUpdate reads it to refresh the countdown.
    /// </summary>
    IAPDiscount _discount;
    /// <summary>
    /// The animator of the visitor model chosen in ShowProperVisitorModel; OnDismiss hides its
    /// object.
    /// </summary>
    Animator _visitorAnimator;

    TextSpeechAnimator _intro;
    GameObject _content, _loading;
    Text _counter, _oldPrice, _discountBadge;
    string _description;
    /// <summary>
    /// False until the first ApplyObject, so only that first call plays the intro animation.
    /// </summary>
    bool _shown;
    Transform _welcomePackPanel;
    Transform _coinsPackPanel;
    Transform _cardsPackPanel;
    Transform _fishingPackPanel;
    Transform _christmasPackPanel;
    GameObject _visitorBusinessman;
    GameObject _visitorHipster;
    GameObject _visitorFarmer;
    GameObject _visitorMayor;
    GameObject _visitorPetPatron;

    int _panelLayer;
    Button _purchaseButton;

    protected override void Awake()
    {
        base.Awake();

        _panelLayer = LayerMask.NameToLayer("UI3D");
        _intro = transform.Find("Wrapper/Description").GetComponent<TextSpeechAnimator>();
        _content = transform.Find("Wrapper/Items").gameObject;
        _loading = transform.Find("Wrapper/Loading").gameObject;

        _counter = transform.Find("Wrapper/Items/Counter/Counter/Text").GetComponent<Text>();
        _oldPrice = transform.Find("Wrapper/Items/OldPrice/Text").GetComponent<Text>();
        _discountBadge = transform.Find("Wrapper/SaleBadge/Text").GetComponent<Text>();

        _visitorBusinessman = transform.Find("Wrapper/VisitorWrapper/VisitorModel/Businessman").gameObject;
        
        _visitorMayor = transform.Find("Wrapper/VisitorWrapper/VisitorModel/Mayor").gameObject;
        _visitorHipster = transform.Find("Wrapper/VisitorWrapper/VisitorModel/Hipster").gameObject;
        _visitorPetPatron = transform.Find("Wrapper/VisitorWrapper/VisitorModel/PetPatron").gameObject;
        _visitorFarmer = transform.Find("Wrapper/VisitorWrapper/VisitorModel/Farmer").gameObject;
        
        _welcomePackPanel = transform.Find("Wrapper/Items/WelcomePack");
        _coinsPackPanel = transform.Find("Wrapper/Items/CoinsPack");
        _cardsPackPanel = transform.Find("Wrapper/Items/CardsPack");
        _fishingPackPanel = transform.Find("Wrapper/Items/FishingPack");

        _christmasPackPanel = transform.Find("Wrapper/Items/ChristmasPack");
        _purchaseButton = transform.Find("Wrapper/Items/BuyButton").GetComponent<Button>();

        // Paired with the unsubscription in OnDestroy.
        GameController.store.purchaseCallback += OnPurchaseResult;
    }

    void OnDestroy()
    {
        GameController.store.purchaseCallback -= OnPurchaseResult;
    }

    protected override void ApplyObject(object obj)
    {
        // The object has to be an IAPDiscount, and it is marked shown as soon as it is applied.
        _discount = obj as IAPDiscount;
        _discount.shown = true;

        _purchaseButton.GetComponentInChildren<Text>().text = _discount.item.priceLocalized;
        // The reference item's price appears as the old price, beside the discounted item's price
        // on the buy button.
        _oldPrice.text = _discount.referenceItem.priceLocalized;
        _discountBadge.text = string.Format("-{0}%", _discount.bonus);

        _description = _discount.GetTitle();

        // The HUD offer button stops pulsing and the panel's buy button pulses instead.
        UIController.hud.timeLimitedOfferButton.SetPulseEnabled(false);
        _purchaseButton.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(true);
        // The handler reads _discount when it is clicked, so it buys the item of the most recently
        // applied discount.
        Utils.SetListener(_purchaseButton.onClick, delegate { BuyItem(_discount.item); });
        _counter.text = Utils.FormatLong(_discount.timeLeft);

        ShowProperPack(_discount);
        ShowProperVisitorModel(_discount.item.id);

        if (_shown)
        {
            _intro.text.text = _description;
        }
        else
        {
            _intro.Animate(_description);
        }

        _shown = true;
        MyGameAnalytics.LogDesign("IAP_OFFER_OPEN", new Pair<MyGameAnalytics.ParameterType, string>(MyGameAnalytics.ParameterType.TYPE, _discount.item.id));
    }

    /// <summary>
    /// Only the model whose pack id matches stays active. For an id that matches none of the five
    /// packs, every model is switched off and the mayor stays as the one whose animator is used.
    /// </summary>
    void ShowProperVisitorModel(string id)
    {
        GameObject go = _visitorMayor;

        if (id == StoreInventory.welcomePack)
        {
            go = _visitorMayor;
        }
        else if (id == StoreInventory.coinsPack)
        {
            go = _visitorBusinessman;
        }
        else if (id == StoreInventory.cardsPack)
        {
            go = _visitorHipster;
        }
        else if (id == StoreInventory.fishingPack)
        {
            go = _visitorFarmer;
        }
        else if (id == StoreInventory.christmasPack)
        {
            go = _visitorPetPatron;
        }

        _visitorMayor.gameObject.SetActive(id == StoreInventory.welcomePack);
        _visitorBusinessman.gameObject.SetActive(id == StoreInventory.coinsPack);
        _visitorHipster.gameObject.SetActive(id == StoreInventory.cardsPack);
        _visitorFarmer.gameObject.SetActive(id == StoreInventory.fishingPack);
        _visitorPetPatron.gameObject.SetActive(id == StoreInventory.christmasPack);

        // The animator found under the chosen model is switched on and held in an idle impatient
        // animation instead of walking.
        _visitorAnimator = go.GetComponentInChildren<Animator>();
        _visitorAnimator.gameObject.SetActive(true);
        _visitorAnimator.SetBool("IsMoving", false);
        _visitorAnimator.Play("ImpatientAnim2");
    }

    /// <summary>
    /// As with the visitor, exactly one layout per known pack id is activated, with the welcome
    /// pack layout as the default target. Each bundled item then writes its count into a label
    /// found by a path built from its type; for example, a chest product looks up its chest type
    /// followed by "/Count".
    /// </summary>
    void ShowProperPack(IAPDiscount discount)
    {
        Transform pack = _welcomePackPanel;

        if (discount.item.id == StoreInventory.welcomePack)
        {
            pack = _welcomePackPanel;
        }
        else if (discount.item.id == StoreInventory.coinsPack)
        {
            pack = _coinsPackPanel;
        }
        else if (discount.item.id == StoreInventory.cardsPack)
        {
            pack = _cardsPackPanel;
        }
        else if (discount.item.id == StoreInventory.fishingPack)
        {
            pack = _fishingPackPanel;
        }
        else if (discount.item.id == StoreInventory.christmasPack)
        {
            pack = _christmasPackPanel;
            // Only the Christmas layout has its bonus label localized here.
            pack.transform.Find("BonusLabel").GetComponent<Text>().text = Utils.GetLocalized("UI.Bonus");
        }

        _welcomePackPanel.gameObject.SetActive(discount.item.id == StoreInventory.welcomePack);
        _coinsPackPanel.gameObject.SetActive(discount.item.id == StoreInventory.coinsPack);
        _cardsPackPanel.gameObject.SetActive(discount.item.id == StoreInventory.cardsPack);
        _fishingPackPanel.gameObject.SetActive(discount.item.id == StoreInventory.fishingPack);
        _christmasPackPanel.gameObject.SetActive(discount.item.id == StoreInventory.christmasPack);

        int toolCount = 0;
        int currentCommonItemLabelIndex = 1;
        // The branch order matters. Decorations, special products and chests are matched first.
        // After that, every remaining item in the fishing pack, tool or not, fills the next
        // numbered Item slot, and so do farm tools in the welcome pack.
        foreach (ProductCount item in discount.item.items)
        {
            if (item.product is PackedDecoration)
            {
                pack.Find(((PackedDecoration)item.product).type.ToString() + "Count")
                    .GetComponent<Text>().text = string.Format("{0}", item.count);
            }
            else if (item.product is SpecialProduct)
            {
                pack.Find(item.type.ToString() + "/Count").GetComponent<Text>().text = string.Format("{0}", item.count);
            }
            else if (item.product is TreasureChestProduct)
            {
                pack.Find(((TreasureChestProduct)item.product).GetChestType().ToString() + "/Count").GetComponent<Text>().text = string.Format("{0}", item.count);
            }
            else if ((item.product is FarmTool && discount.item.id == StoreInventory.welcomePack) || discount.item.id == StoreInventory.fishingPack)
            {
                // Slots start at Item1. A missing slot is skipped, but the index still moves on,
                // so later items keep their own slot numbers.
                var uiItem = pack.Find("Item" + currentCommonItemLabelIndex);
                if (uiItem != null)
                {
                    uiItem.GetComponentInChildren<Text>().text = string.Format("{0}", item.count);
                }
                toolCount += item.count;
                currentCommonItemLabelIndex++;
            }
        }
        // Only the coins and cards layouts have a random-cards label to localize.
        if(discount.item.id == StoreInventory.coinsPack || discount.item.id == StoreInventory.cardsPack)
        {
            pack.transform.Find("Tools/CardsPanel/RandomCardsLabel").GetComponent<Text>().text = Utils.GetLocalized("UI.RandomCards");
        }
    }

    void BuyItem(VirtualItem virtualItem)
    {
        // A purchase starts only for the local player; anyone else gets a toast telling them to go
        // back to the farm.
        if(GameController.playerManager.IsCurrentPlayerMe())
        {
            ShowLoading(true);
            GameController.store.Purchase(virtualItem);
            MyGameAnalytics.LogDesign("IAP_OFFER_START", new Pair<MyGameAnalytics.ParameterType, string>(MyGameAnalytics.ParameterType.ID, _discount.item.id));
        }
        else
            UIController.ShowToastMessage(Utils.GetLocalized("UI.GoBackToFarm"));
    }

    /// <summary>
    /// Runs for any purchase result and closes the panel.
    /// </summary>
    void OnPurchaseResult(PurchaseEventArgs args)
    {
        ShowLoading(false);
        Dismiss();
    }

    public void ShowLoading(bool show)
    {
        _loading.SetActive(show);

        _content.SetActive(!show);
    }

    protected override void OnDismiss()
    {
        // Hides the visitor chosen in ShowProperVisitorModel before the base dismissal runs.
        _visitorAnimator.gameObject.SetActive(false);
        base.OnDismiss();
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void LazyUpdate()
    {
        base.LazyUpdate();

        _counter.text = Utils.FormatLong(_discount.timeLeft);
    }
}

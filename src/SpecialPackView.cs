/*
 * SpecialPackView fills a pack panel from whatever discount the time-limited offers manager
 * currently marks as active. Awake caches child widgets by fixed hierarchy paths. ApplyObject then
 * writes prices, title and discount percentage, hides the offer button, picks and fills the
 * matching pack panel, and wires the purchase button. LazyUpdate keeps the countdown current.
 * Awake must run before ApplyObject, and ApplyObject before LazyUpdate, because both later steps
 * dereference the cached fields and _discount.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialPackView : View
{
    private Text _header;
    private Text _oldPrice;
    private Text _percentOff;
    private Text _timeLeft;

    // item panel items
    private Image _mainItemImage;

    private Transform _defaultItemsPanel;

    private Transform _welcomePackPanel;
    private Transform _coinsPackPanel;
    private Transform _cardsPackPanel;
    private Transform _christmasPackPanel;

    private Button _purchaseButton;

    private IAPDiscount _discount;

    public SpecialPackView() {}

    /// <summary>
    /// Each path must exist under this transform, or the chained GetComponent call throws.
    /// </summary>
    public void Awake() {
        _header = transform.Find("Header").GetComponent<Text>();

        _oldPrice = transform.Find("OldPrice/Value").GetComponent<Text>();
        _percentOff = transform.Find("Discount/Text").GetComponent<Text>();
        _timeLeft = transform.Find("TimeLeft").GetComponent<Text>();

        _mainItemImage = transform.Find("ItemImage").GetComponent<Image>();
        _defaultItemsPanel = transform.Find("Items");
        _welcomePackPanel = transform.Find("WelcomePack");
        _coinsPackPanel = transform.Find("CoinsPack");
        _cardsPackPanel = transform.Find("CardsPack");
        _christmasPackPanel = transform.Find("ChristmasPack");

        _purchaseButton = transform.Find("PurchaseButton").GetComponent<Button>();
    }

    /// <summary>
    /// The displayed offer comes from the manager rather than from obj; obj is used only as the
    /// Panel whose title is set at the end.
    /// </summary>
    protected override void ApplyObject(object obj) {
        _discount = GameController.timeLimitedOffersManager.activeDiscount;
        _discount.shown = true;

        _purchaseButton.GetComponentInChildren<Text>().text = _discount.item.priceLocalized;

        _header.text = _discount.GetTitle();
        _oldPrice.text = _discount.referenceItem.priceLocalized;
        // A bonus of 30 is shown as "-30%".
        _percentOff.text = string.Format("-{0}%",_discount.bonus);

        UIController.DisplaySprite(_discount.item.id, _mainItemImage);

        UIController.instance.ShowTimeLimitedOfferButton(false);
 
        ShowProperPack(_discount);

        _purchaseButton.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(true);

        // The delegate reads _discount when clicked, so it buys whichever discount was applied
        // last.
        Utils.SetListener(_purchaseButton.onClick, delegate {
            BuyItem(_discount.item);
        });

        _timeLeft.text = Utils.FormatLong(_discount.timeLeft);

        (obj as Panel).SetTitle(Utils.GetLocalized("Panel.IAP.Title"));
    }

    /// <summary>
    /// The four named pack panels are each switched on or off by comparing product ids. The default
    /// items panel is only switched on, in the fallback branch, and is never switched off here.
    /// </summary>
    private void ShowProperPack(IAPDiscount discount) {
        Transform activePackPanel;
        string prodId = discount.item.id;
        bool isWelcomePack = prodId == StoreInventory.welcomePack;
        if (isWelcomePack == true) {
            activePackPanel = _welcomePackPanel;
        }
        else if (prodId == StoreInventory.coinsPack) {
            activePackPanel = _coinsPackPanel;
        }
        else if (prodId == StoreInventory.cardsPack) {
            activePackPanel = _cardsPackPanel;
        }
        else if (prodId == StoreInventory.christmasPack) {
            activePackPanel = _christmasPackPanel;
            var label = activePackPanel.transform.Find("BonusLabel").GetComponent<Text>();
            label.text = Utils.GetLocalized("UI.Bonus");
            
        }
        else {
            activePackPanel = _defaultItemsPanel;
            _defaultItemsPanel.gameObject.SetActive(true);
        }

        _welcomePackPanel.gameObject.SetActive(isWelcomePack);
        _coinsPackPanel.gameObject.SetActive(prodId == StoreInventory.coinsPack);
        _cardsPackPanel.gameObject.SetActive(prodId == StoreInventory.cardsPack);
        _christmasPackPanel.gameObject.SetActive(prodId == StoreInventory.christmasPack);

        // Welcome-pack FarmTool entries fill placeholders Item1, Item2, and so on, in item order.
        // The index advances even when a placeholder is missing, so later tools keep their slots.
        var placeholderIndex = 1;
        foreach (var item in discount.item.items) {
            var product = item.product;

            if (product is PackedDecoration) {
                // Decoration counts sit directly under the panel, named after the type plus
                // "Count". Special and chest counts sit in a "Count" child under a node named
                // after the type or chest type. Any missing node throws.
                string countPath = (product as PackedDecoration).type + "Count";
                activePackPanel.Find(countPath).GetComponent<Text>().text = string.Format("{0}", item.count);
            }
            else if (product is SpecialProduct) {
                string path = string.Format("{0}/Count", item.type);
                activePackPanel.Find(path).GetComponent<Text>().text = string.Format("{0}", item.count);
            }
            else if (product is TreasureChestProduct) {
                string path = string.Format("{0}/Count", (product as TreasureChestProduct).GetChestType());
                activePackPanel.Find(path).GetComponent<Text>().text = string.Format("{0}", item.count);
            }
            else if (product is FarmTool) {
                if (isWelcomePack) {
                    var itemTransform = activePackPanel.Find("Item" + placeholderIndex);
                    if (itemTransform != null) {
                        itemTransform.GetComponentInChildren<Text>().text = string.Format("{0}", item.count);
                    }

                    placeholderIndex++;
                }
            }
        }

        // The coins and cards panels share the same label path.
        if (prodId == StoreInventory.coinsPack || prodId == StoreInventory.cardsPack)
            (activePackPanel.transform.Find("Tools/CardsPanel/RandomCardsLabel")).GetComponent<Text>().text = Utils.GetLocalized("UI.RandomCards");
    }

    /// <summary>
    /// Purchases go through the parent CurrencyShopPanel only while the current player is the local
    /// one. Otherwise a toast is shown instead.
    /// </summary>
    private void BuyItem(VirtualItem virtualItem) {
        if (GameController.playerManager.IsCurrentPlayerMe()) {
			GetComponentInParent<CurrencyShopPanel>().BuyItem(virtualItem);
		}
		else {
			UIController.ShowToastMessage(Utils.GetLocalized("UI.GoBackToFarm"));
		}
    }

    /// <summary>
    /// Runs on the base class's lazy update cycle to refresh the remaining time. It requires
    /// _discount to be set already.
    /// </summary>
    protected override void LazyUpdate() {
        base.LazyUpdate();
        _timeLeft.text = Utils.FormatLong(_discount.timeLeft);
    }
}

/*
 * Hosts the three shop tabs (special offer, gems, and coins with chests) and runs store purchases
 * for them. ApplyObject picks the tab, switches to horizontal layouts when one device check
 * passes, and registers for backend changes; each change triggers a Refresh, and OnDismiss drops
 * the registration. While purchasing is unavailable, the first two tabs load an offline view whose
 * message is filled in OnContentViewShown. BuyItem shows a loading state until the store's
 * purchase callback fires, and then the panel dismisses.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class CurrencyShopPanel : TabbedPanel, BackendObserver
{
    public const int TAB_SPECIAL_OFFER = 0;
    public const int TAB_GEMS = 1;
    public const int TAB_COINS_CHESTS = 2;    

    /// <summary>
    /// Indexed by the TAB_ constants. Because the array is static, layout swaps made in ApplyObject
    /// stay in place for every later panel.
    /// </summary>
    private static string[] TABS = new[]
    {
        Prefabs.UI_IAPS_SPECIAL_OFFER_VIEW,
        Prefabs.UI_IAPS_GEMS_VIEW,
        Prefabs.UI_IAPS_ADDITIONAL_VIEW,
    };

    GameObject _loading;
    Text _loadingText;

    /// <summary>
    /// Set through SetFromUser and reset on dismiss. It decides whether the panel counts as
    /// interrupting.
    /// </summary>
    bool _shownByUser;

    protected override void Awake()
    {
        base.Awake();

        _loading = transform.Find("Wrapper/Wrapper/Loading").gameObject;
        _loadingText = _loading.GetComponentInChildren<Text>();
        _loadingText.text = Utils.GetLocalized("UI.PleaseWait");

        // Removed again in OnDestroy, so the store stops calling back into a destroyed panel.
        GameController.store.purchaseCallback += OnPurchaseResult;
    }
    
    /// <summary>
    /// Returns this so the call can be chained while opening the panel.
    /// </summary>
    public CurrencyShopPanel SetFromUser(bool shownByUser)
    {
        _shownByUser = shownByUser;
        return this;
    }
    
    protected override void ApplyObject(object obj)
    {
        SetTitle(Utils.GetLocalized("Panel.IAP.Title"));
        // A negative argument keeps the current tab. If no tab has been shown yet either, the
        // first tab is used: -1 with currentTab -1 gives tab 0.
        int targetTab = (int)obj;
        if (targetTab < 0)
            targetTab = currentTab;
        if (targetTab < 0)
            targetTab = 0;

        if (UIController.instance.isIPhone5())
        {
            TABS[TAB_GEMS] = Prefabs.UI_IAPS_GEMS_VIEW_HORIZONTAL;
            TABS[TAB_COINS_CHESTS] = Prefabs.UI_IAPS_ADDITIONAL_VIEW_HORIZONTAL;
        }

        BackendManager.instance.UnregisterCallbacks(this);
        BackendManager.instance.RegisterCallbacks(this, false);
        // Asking for the tab that is already current only refreshes its content.
        if (targetTab != currentTab)
            ShowTab(targetTab);
        else
            Refresh(obj);
    }

    protected override void OnContentViewShown(View view)
    {
        base.OnContentViewShown(view);
        // Tabs 0 and 1 are the ones GetContentPrefab replaces with the offline view, so there the
        // shown view carries the offline reason.
        if(currentTab < 2 && !GameController.store.purchasingAvailable && view is MessageView)
            (view as MessageView).SetText(BackendManager.instance.offlineReasonText);
    }

    protected override void OnDismiss()
    {
        base.OnDismiss();
        _shownByUser = false;
        BackendManager.instance.UnregisterCallbacks(this);
    }

    void OnDestroy()
    {
        GameController.store.purchaseCallback -= OnPurchaseResult;
    }

    /// <summary>
    /// Runs for any purchase result, success or not; loading is hidden and the panel closes.
    /// </summary>
    void OnPurchaseResult(PurchaseEventArgs args)
    {
        ShowLoading(false);
        Dismiss();
    }

    public void BuyItem(VirtualItem item)
    {
        ShowLoading(true);
        GameController.store.Purchase(item);
    }

    public void ShowLoading(bool show)
    {
        _loading.SetActive(show);

        // The loading indicator and the tab content are shown alternately, never together.
        _contentPanel.gameObject.SetActive(!show);
    }

    protected override object GetObjectForTab(int tabIndex)
    {
        // Every tab view receives this panel as its object.
        return this;
    }

    protected override string GetContentPrefab(int tabIndex)
    {
        if(tabIndex < 2 && !GameController.store.purchasingAvailable)
            return Prefabs.UI_OFFLINE_VIEW;

        return TABS[tabIndex];
    }

    #region BackendObserver implementation

    public void OnBackendAvailable()
    {
        Refresh();
    }

    public void OnBackendUnreachable()
    {
        Refresh();
    }

    #endregion

    protected override bool DismissOnCameraMove()
    {
        return false;
    }

    public override bool IsInterruptingPanel()
    {
        return !_shownByUser;
    }
}

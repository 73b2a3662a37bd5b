/*
 * Wraps Unity IAP: InitializePurchasing registers each VirtualItem's id and product type and
 * starts UnityPurchasing with this object as listener, and each store callback is logged and then
 * forwarded to the listener given in the constructor. The controller and extension provider are
 * static and set in OnInitialized, so purchases and restores do nothing until initialization
 * succeeds. The ILoginListener methods handle a StoreService login path that initializes
 * purchasing again after login with the configuration built earlier. Their failures reach the
 * delegate as PurchasingUnavailable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.Store;

public class IAPManager : IStoreListener, ILoginListener {
    /// <summary>
    /// Shared by every instance; both must be non-null before IsControllerInitialized reports true.
    /// </summary>
    private static IStoreController _storeController;
    private static IExtensionProvider _storeExtensionProvider;

    private IStoreListener _delegate;
    private ConfigurationBuilder _config;

    public IAPManager(IStoreListener listener) {
        _delegate = listener;
    }

    public void InitializePurchasing(IEnumerable<VirtualItem> items) {
        // Kept in a field because OnLogin reuses it, so InitializePurchasing must run before a
        // login completes.
        _config = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        
        foreach (VirtualItem x in items) {
            _config.AddProduct(x.id, x.productType);
        }

        UnityPurchasing.Initialize(this, _config);
    }

    public bool IsControllerInitialized() {
        return _storeController != null && _storeExtensionProvider != null;
    }

    /// <summary>
    /// Starts an asynchronous purchase whose outcome arrives later through ProcessPurchase or
    /// OnPurchaseFailed. Each failure here, including an exception, is only logged and the delegate
    /// is not told.
    /// </summary>
    public void BuyProductID(string id) {
        try {
            if (IsControllerInitialized()) {
                UnityEngine.Purchasing.Product product = _storeController.products.WithID(id);

                if (product != null && product.availableToPurchase) {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    _storeController.InitiatePurchase(product);
                }
                else {
                    Debug.Log("BuyProductID: " + id + " FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else {
                Debug.Log("BuyProductID: " + id + " FAIL. Not initialized.");
            }
        }
        catch (Exception e) {
            Debug.Log("BuyProductID: " + id + " FAIL. Exception during purchase. " + e);
        }
    }

    public void RestorePurchases() {
        if (!IsControllerInitialized()) {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restore is attempted only on iOS and macOS players, through the Apple extension; its
        // callback result is only logged.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
            Debug.Log("RestorePurchases started ...");
            var apple = _storeExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    // IStoreListener
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        _storeController = controller;
        _storeExtensionProvider = extensions;
        _delegate.OnInitialized(controller, extensions);
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        _delegate.OnInitializeFailed(error);
    }

    /// <summary>
    /// The delegate's return value decides whether the purchase is complete now or left pending for
    /// a later CompletePurchase call.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        return _delegate.ProcessPurchase(args);
    }

    public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason failureReason) {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
               product.definition.storeSpecificId, failureReason));

        _delegate.OnPurchaseFailed(product, failureReason);
    }

    /// <summary>
    /// Confirms a purchase that ProcessPurchase left pending.
    /// </summary>
    public void CompletePurchase(UnityEngine.Purchasing.Product product) {
        _storeController.ConfirmPendingPurchase(product);
    }

    // ILoginListener
    public void OnInitialized() {
        Debug.Log("StoreService initialized");
        // Logging in to StoreService comes first; OnLogin or OnLoginFailed follows.
        StoreService.Login(this);
    }

    public void OnInitializeFailed(string message) {
        Debug.LogErrorFormat("OnInitializeFailed: {0}", message);
        _delegate.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
    }

    public void OnLogin(UserInfo userInfo) {
        Debug.LogFormat("OnLogin: {0}, channel: {1}", userInfo.userId, userInfo.channel);
        UnityPurchasing.Initialize(this, _config);
    }

    public void OnLoginFailed(string message) {
        Debug.LogErrorFormat("OnLoginFailed: {0}", message);
        _delegate.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
    }
}

/*
 * Text-input view inside an AlertDialog that redeems the entered code through Backend.RedeemCode
 * and hands the returned item id to redeemedItemCallback. The dialog's button stays disabled while
 * a request is pending and is re-enabled once OnResponseReceived runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RedeemCodeView : TextInputView {
    Text _errorText;
    /// <summary>
    /// Set by the caller. Returning true marks the item as handled and closes the dialog.
    /// </summary>
    public Predicate<string> redeemedItemCallback;

    protected override void Awake() {
        base.Awake();
        _errorText         = transform.Find("ErrorText").GetComponent<Text>();
        _errorText.text    = Utils.GetLocalized("UI.RedeemCodeError");
        _errorText.gameObject.SetActive(false);
    }
    
    protected override void ApplyObject(object obj) {
        base.ApplyObject(obj);
        var dialog = GetComponentInParent<AlertDialog>();
        dialog.AddCallback(OnClick);
        dialog.button.interactable = false;
        _input.text      = null;
    }

    bool OnClick(AlertDialog dialog) {
        if (BackendManager.IsBackendAvailable)
        {
            dialog.button.interactable = false;
            _errorText.gameObject.SetActive(false);
            RedeemCode();
            return false; // Don't dismiss yet
        }

        UIController.instance.ShowOfflineAlert();
        return true;
    }

    void RedeemCode() {
        var id = _input.text;
        Backend.instance.RedeemCode(id, OnResponseReceived);
    }

    void OnResponseReceived(string itemId) {
        var dialog = GetComponentInParent<AlertDialog>();
        // Success needs a non-null item id, a set callback, and the callback returning true. Any
        // other case shows the error text and keeps the dialog open.
        if (itemId != null && redeemedItemCallback != null && redeemedItemCallback(itemId)) {
            dialog.Dismiss();
        } else {
            _errorText.gameObject.SetActive(true);
        }
        dialog.button.interactable = true;
    }
}

/*
 * Text-input view inside an AlertDialog that sends the entered id to GameController.RecoverPlayer.
 * The dialog's button runs OnClick, which starts recovery only when the network is available.
 * OnRecoveryError undoes the waiting state by showing the error, hiding the loading view and
 * re-enabling the button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class RecoveryCodeView : TextInputView {
    Text       _errorText;
    GameObject _loadingView;

    protected override void Awake() {
        base.Awake();
        
        _errorText         = transform.Find("ErrorText").GetComponent<Text>();
        _errorText.text    = Utils.GetLocalized("UI.RedeemCodeError");
        _errorText.gameObject.SetActive(false);
        
        transform.Find("InfoText").GetComponent<Text>().text = Utils.GetLocalized("Panel.FarmState.ContactSupportToRecover");
        _loadingView = transform.Find("Loading").gameObject;
    }
    
    protected override void ApplyObject(object obj) {
        base.ApplyObject(obj);
        var dialog = GetComponentInParent<AlertDialog>();
        // OnClick is registered on the parent dialog here. The button stays disabled until
        // TextInputView sees non-empty input.
        dialog.AddCallback(OnClick);
        dialog.button.interactable = false;
        _input.text      = null;
    }

    bool OnClick(AlertDialog dialog) {
        if (BackendManager.isNetworkAvailable)
        {
            dialog.button.interactable = false;
            _errorText.gameObject.SetActive(false);
            Recover();
            return false; // Don't dismiss yet
        }

        UIController.instance.ShowOfflineAlert();
        // When offline, the offline alert is shown and true is returned instead of starting
        // recovery.
        return true;
    }

    void Recover() {
        var id = _input.text;
        GameController.instance.RecoverPlayer(id, OnRecoveryError);
        // Only an error callback is passed, and the loading view is hidden only in
        // OnRecoveryError.
        _loadingView.gameObject.SetActive(true);
    }
    
    bool OnRecoveryError(UnityWebRequest r) {
        _errorText.gameObject.SetActive(true);
        AlertDialog dialog = GetComponentInParent<AlertDialog>();
        dialog.button.interactable = true;
        _loadingView.gameObject.SetActive(false);
        return true; 
    }
}

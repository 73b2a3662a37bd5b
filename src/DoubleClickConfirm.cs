/*
 * Two-step confirmation. The first click on an object stores it, shows a toast, and schedules a
 * reset after GEMS_CONFIRM_TIMEOUT. A second click on the same object before the reset confirms.
 */
using UnityEngine;

public class DoubleClickConfirm {

    private object _tokenObject;
    private string _confirmText;

    public DoubleClickConfirm() {
        _confirmText = Utils.GetLocalized("UI.TapAgainToConfirm");
    }

    public DoubleClickConfirm(string confirmText) {
        this._confirmText = confirmText;
    }

    public bool OnClick(object sourceObject) {
        // If it's the same object, is valid
        if (_tokenObject == sourceObject) {
            _tokenObject = null;
            UIController.instance.CancelInvoke(ResetToken);
            return true;
        } else {
            _tokenObject = sourceObject;
            UIController.ShowToastMessage(_confirmText);
            UIController.instance.Invoke(ResetToken, Values.GEMS_CONFIRM_TIMEOUT);
            return false;
        }
    }

    private void ResetToken() {
        _tokenObject = null;
    }
}

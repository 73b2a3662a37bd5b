/*
 * Lets the player pick a report reason from toggles in a group and exposes the choice as a
 * one-based index. The parent dialog's button is enabled only while some toggle is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReportPlayerView : View {
    ToggleGroup _toggleGroup;
    Toggle[]    _toggles;
    AlertDialog _dialog;

    protected virtual void Awake() {
        _toggleGroup          = GetComponent<ToggleGroup>();
        // Switch-off is allowed so the group can sit with no reason chosen.
        _toggleGroup.allowSwitchOff     = true;
        _toggles              = GetComponentsInChildren<Toggle>();

        for (var i = 0; i < _toggles.Length; i++) {
            // The loop index is copied on each iteration so that each lambda keeps its own value.
            var index = i;
            _toggles[i].onValueChanged.AddListener(value => OnToggleValueChanged(index, value));
        }

        transform.Find("Label").GetComponent<Text>().text = Utils.GetLocalized("Panel.Report.Reason");
        transform.Find("Cheater").GetComponentInChildren<Text>().text = Utils.GetLocalized("Panel.Report.Cheater");
        transform.Find("Abusive").GetComponentInChildren<Text>().text = Utils.GetLocalized("Panel.Report.Abusive");
    }

    void OnToggleValueChanged(int index, bool value) {
        // _dialog is assigned only in ApplyObject, so this handler relies on ApplyObject having
        // run first.
        _dialog.button.interactable = _toggleGroup.AnyTogglesOn();
    }

    protected override void ApplyObject(object obj) {
        _dialog = GetComponentInParent<AlertDialog>();
        // Runs after _dialog is set, so any toggle switched off here updates the button to
        // disabled.
        _toggleGroup.SetAllTogglesOff();
    }
    
    public int GetCheckedOptionIndex() {
        for (var i = 0; i < _toggles.Length; i++) {
            if (_toggles[i].isOn) {
                // One-based: the first toggle returns 1, and 0 means no toggle is on.
                return i + 1;
            }
        }
        return 0;
    }
}

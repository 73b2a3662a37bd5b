/*
 * Base view for a single text field inside an AlertDialog. It caps input at 21 characters and
 * enables the dialog's button only while the field is non-empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextInputView : View {
    protected InputField _input;

    protected virtual void Awake() {
        _input = GetComponentInChildren<InputField>();
        _input.onValueChanged.AddListener(OnContentChanged);
        _input.characterLimit = 21;
        _input.placeholder.GetComponent<Text>().text = Utils.GetLocalized("Panel.Gate.EnterText");
    }

    protected override void ApplyObject(object obj) {}

    void OnContentChanged(string content) {
        // The dialog is looked up on every change rather than cached.
        var dialog = GetComponentInParent<AlertDialog>();
        dialog.button.interactable = content.Length > 0;
    }

    public string inputText {
        get { return _input.text; }
    }
}

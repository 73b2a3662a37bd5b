using UnityEngine.UI;

/// <summary>
/// View showing one message text; a string passed to Show becomes the message.
/// </summary>
public class MessageView : View {
    Text _text;

    protected override void ApplyObject(object obj) {
        if (obj is string) {
            SetText((string)obj);
        }
    }

    public void SetText(string text) {
        if (_text == null) {
            _text = GetComponentInChildren<Text>(true);
        }
        _text.text = text;
    }
}

/*
 * Text input for the farm name that is pre-filled with the current name and shows a localized note
 * saying the name can be changed later.
 */
using SmartLocalization;
using UnityEngine.UI;


public class GateView : TextInputView
{

    private Text _canChangeLaterLabel;

    protected override void Awake() {
        base.Awake();
        _canChangeLaterLabel = transform.Find("Text").GetComponent<Text>();
        _canChangeLaterLabel.text = Utils.GetLocalized("Panel.Gate.ChangeLater");
    }

    protected override void ApplyObject(object obj) {
        _input.text = GameController.farmName;
    }
}

/*
 * Completes a tutorial step on the first click of a Unity Button; the listener removes itself, and
 * the pointer anchors to the button's transform.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonClickStep : ClickStep
{
  private Button _button;

  public ButtonClickStep(GameEvent.Type action, Button button) : base(action)
  {
    _button = button;
  }

  protected override void Attach()
  {
    _button.onClick.AddListener(OnClick);
  }

  protected override Transform GetAnchor()
  {
    return _button.transform;
  }

  private void OnClick()
  {
    _button.onClick.RemoveListener(OnClick);
    OnCompleted();
  }
}

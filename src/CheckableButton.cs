/*
 * Extends the UI Button with a checked state that swaps the target image to a checked or unchecked
 * sprite. Without those sprites it falls back to the transition's normal or disabled color or
 * sprite. A press held for 0.15 s without release or exit raises onTooltip.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CheckableButton : Button
{
  #region Public events
  public Action<CheckableButton> onTooltip;
  #endregion


  #region Public data
  [SerializeField]
  private bool _checked = true;

  public bool isChecked
  {
    get
    {
      return _checked;
    }
    set
    {
      SetState(value);
    }
  }

  public Sprite checkedGraphic;
  public Sprite uncheckedGraphic;
  #endregion


  #region Private methods
  /// <summary>
  /// With no unchecked sprite, the look follows the transition mode: ColorTint uses the disabled
  /// color, SpriteSwap uses the disabled sprite, and any other mode leaves the image as it is.
  /// </summary>
  protected virtual void SetState(bool value)
  {
    _checked = value;

    if(_checked)
    {
      if(checkedGraphic != null)
        graphic.sprite = checkedGraphic;
      else
        graphic.color = colors.normalColor;
    }
    else if(!_checked)
    {
      if(uncheckedGraphic != null)
        graphic.sprite = uncheckedGraphic;
      else if(transition == Transition.ColorTint)
        graphic.color = colors.disabledColor;
      else if(transition == Transition.SpriteSwap)
        graphic.sprite = spriteState.disabledSprite;
    }
  }

  public Image graphic
  {
    get
    {
      return targetGraphic as Image;
    }
  }
  #endregion


  #region Pointer events
  /// <summary>
  /// Starts the hold timer. OnPointerUp or OnPointerExit cancels it, so only a press held for 0.15
  /// s reaches RunExternalCallback.
  /// </summary>
  public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
  {
    base.OnPointerDown(eventData);

    Invoke("RunExternalCallback", 0.15f);
  }

  public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
  {
    base.OnPointerExit(eventData);

    CancelInvoke("RunExternalCallback");
  }

  public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
  {
    base.OnPointerUp(eventData);

    CancelInvoke("RunExternalCallback");
  }

  private void RunExternalCallback()
  {
    if(onTooltip != null)
      onTooltip(this);
  }
  #endregion
}

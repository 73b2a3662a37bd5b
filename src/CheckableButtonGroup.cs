/*
 * Makes a set of CheckableButtons behave like tabs. Clicking a button selects its index, only that
 * button is shown checked, and onTabChanged reports the selection.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CheckableButtonGroup : MonoBehaviour
{
  #region Public events
  public Action<CheckableButton, int> onTabChanged;
  #endregion

  #region Fields and Properties
  [SerializeField]
  protected List<CheckableButton> _group = new List<CheckableButton>();
  private int _current = -1;

  public int current
  {
    get
    {
      return _current;
    }
  }

  public int buttonCount
  {
    get
    {
      return _group.Count;
    }
  }
  #endregion

  #region Initialization
  protected virtual void Awake()
  {
    int index = 0;
    foreach(var child in _group)
      SetupChild(child, index++);
  }

  /// <summary>
  /// Runs the same setup as Awake and returns the group, so the call can be chained.
  /// </summary>
  public CheckableButtonGroup ForceAwake()
  {
    Awake();
    return this;
  }

  protected void SetupChild(CheckableButton child, int index)
  {
    child.onClick.SetListener(() => SetCurrent(index));
  }
  #endregion


  #region Public methods
  /// <summary>
  /// Selecting the index that is already current does nothing. appearanceOnly updates the checked
  /// states without raising onTabChanged.
  /// </summary>
  public virtual void SetCurrent(int index, bool appearanceOnly = false)
  {
    if(_current == index)
      return;

    for(int i = 0; i < _group.Count; i++)
      _group[i].isChecked = (i == index);

    _current = index;

    if(!appearanceOnly && onTabChanged != null)
      onTabChanged(_group[index], index);
  }

  /// <summary>
  /// A disabled tab becomes non-interactable and uses its disabled color as the normal color.
  /// Enabling it sets the normal color back to white.
  /// </summary>
  public void SetTabEnabled(int index, bool enabled)
  {
    var tab = _group[index];
    var colors = tab.colors;
    colors.normalColor = enabled ? Color.white : tab.colors.disabledColor;
    tab.colors = colors;
    tab.interactable = enabled;
  }

  public CheckableButton GetButton(int index)
  {
    return _group[index];
  }
  #endregion
}

/*
 * A floating bubble that shows a title, an item icon with a glow and text, and one pulsing action
 * button. Awake finds the child views by fixed paths and wires the button to OnActionClick. The
 * fluent setters fill those views. The callback set by the controller runs once on a click. It is
 * then reset to a no-op, and a dismiss also resets it, so each new showing needs a fresh callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

//one of FloatingBubble type with one button for action.
public class AdRewardBubble : FloatingBubble
{
    private ButtonTransitionAnimator _buttonAnimator;
    private Text _label;
    private Text _buttonText;
    private Image _itemImage;
    private Image _itemGlowImage;

    public Action actionCallback = () => { };//controller must assign action for button before calling Show or UpdateObject

    protected override void Awake()
    {
        base.Awake();

        _label = transform.Find("Bubble/Title").GetComponent<Text>();

        var content = transform.Find("Bubble/Content/Button");
        _buttonAnimator = content.GetComponent<ButtonTransitionAnimator>();
        Utils.SetListener(_buttonAnimator.button.onClick, OnActionClick);

        _itemImage = content.transform.Find("Item/Icon").GetComponent<Image>();
        _buttonText = content.transform.Find("Item/Text").GetComponent<Text>();
        _itemGlowImage = content.transform.Find("Item/Glow").GetComponent<Image>();

        dismissOutside = false; //item can't be collected this way.
        ignoreGlobalBehaviour = true;
    }

    protected override void ApplyObject(object obj)
    {
        base.ApplyObject(obj);
        // Pulse is turned back on each time an object is applied, so the button stands out again
        // on every refresh.
        _buttonAnimator.SetPulseEnabled(true);
    }

    public AdRewardBubble SetTitle(string title)
    {
        _label.text = title;
        return this;
    }

    public AdRewardBubble SetItemImage(Type itemType)
    {
        UIController.DisplaySprite(itemType, _itemImage);
        return this;
    }

    public AdRewardBubble SetItemText(string text)
    {
        _buttonText.text = text;
        return this;
    }

    public AdRewardBubble SetItemGlowClor(Color color)
    {
        _itemGlowImage.color = color;
        return this;
    }

    void OnActionClick()
    {
        // Clearing the callback after it runs means a second click before a new assignment does
        // nothing.
        actionCallback();
        actionCallback = () => { };
    }

    protected override void OnDismiss()
    {
        base.OnDismiss();
        // Dismissing without a click also drops the callback, so an old action cannot fire on a
        // later showing.
        actionCallback = () => { };
    }
}

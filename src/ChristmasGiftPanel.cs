/*
 * Shows a gift letter for a ChristmasGiftBox. ApplyObject fills the addressee with the farm name,
 * the body with a fixed localized text and the reward line with the box's gem count. The OK button
 * completes the collection and then closes the panel, which reports itself as both interrupting
 * and priority.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChristmasGiftPanel : Panel
{
    private Text _addresseeText;
    private Text _letterText;
    private Text _rewardQuantity;
    private Image _updateImage1;
    private Image _updateImage2;
    private Image _updateImage3;
    private Image _updateImage4;
    private Image _updateImage5;
    private Image _updateImage6;
    private Button _okButton;

    private ChristmasGiftBox _christmasBox;

    protected override void Awake()
    {
        base.Awake();

        var letter = transform.Find("Wrapper/Letter/ListView/Viewport/Content");
        _letterText = letter.Find("LetterText").GetComponent<Text>();
        _addresseeText = transform.Find("Wrapper/Letter/Addressee").GetComponent<Text>();
        _rewardQuantity = transform.Find("Wrapper/Letter/Reward/Text").GetComponent<Text>();
        _updateImage1 = letter.Find("UpdateImage1").GetComponent<Image>();
        _updateImage2 = letter.Find("UpdateImage2").GetComponent<Image>();
        _updateImage3 = letter.Find("UpdateImage3").GetComponent<Image>();
        _updateImage4 = letter.Find("UpdateImage4").GetComponent<Image>();
        _updateImage5 = letter.Find("UpdateImage5").GetComponent<Image>();
        _updateImage6 = letter.Find("UpdateImage6").GetComponent<Image>();
        _okButton = transform.Find("Wrapper/Letter/OkButton").GetComponent<Button>();
        Utils.SetListener(_okButton.onClick, () => ClaimAndClose());
    }

    protected override void ApplyObject(object obj)
    {
        // The direct cast throws InvalidCastException for any other object, so only a
        // ChristmasGiftBox may be passed.
        _christmasBox = (ChristmasGiftBox) obj;
        System.Type[] itemTypes = _christmasBox.GetItemTypes();

        // Only the Gems part of the reward is shown as a number.
        _rewardQuantity.text = _christmasBox.reward.Count<Gems>().ToString();
        _addresseeText.text = Utils.GetLocalized("UI.Letter.To", GameController.farmName);

        _letterText.text = Utils.GetLocalized("UI.Letter.Update");
    }

    public override bool IsInterruptingPanel()
    {
        return true;
    }

    public override bool IsPriorityPanel()
    {
        return true;
    }

    private void ClaimAndClose()
    {
        // CompleteCollect runs before Dismiss, so the panel closes only after the collection call
        // returns.
        _christmasBox.CompleteCollect();
        Dismiss();
    }
}

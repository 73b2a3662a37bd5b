/*
 * Shows a quest's visitor intro with a choice between a dog and a cat, and turns the chosen pet
 * into the quest's reward. Awake looks up child controls by path and wires their clicks, and
 * ApplyObject then fills the panel from a Quest each time it is shown. SelectPet records the
 * chosen type, animates both buttons and enables the claim button. ClaimRewardAndClose finalizes
 * the quest, adds love and spawns the pet before dismissing. The selected type and the claimed
 * flag live in fields, so they carry over between shows of the same panel instance.
 */
using SmartLocalization;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PetSelectionPanel : WorldSpacePanel
{
    private Quest _quest;

    private TextSpeechAnimator _intro;
    private Button _questDescriptionButton;
    private Text _farmVisitorName;
    private ToggleBar _hearts;

    private Person _person;

    private Button _dogButton;
    private Button _catButton;

    private Type _selectedType;
    private TransformInterpolator _dogButtonTransformer;
    private TransformInterpolator _catButtonTransformer;

    private ButtonTransitionAnimator _claimButton;

    private Text _buttonDescription;

    /// <summary>
    /// Set on the first claim and never cleared in this class, so the reward is granted at most
    /// once per panel instance.
    /// </summary>
    private bool _petClaimed;
    //===================================================================
    protected override void Awake()
    {
        base.Awake();

        _intro = transform.Find("Wrapper/Intro").GetComponent<TextSpeechAnimator>();
        _questDescriptionButton = _intro.GetComponentInChildren<Button>();
        _farmVisitorName = transform.Find("Wrapper/Intro/VisitorName").GetComponent<Text>();
        _hearts = transform.Find("Wrapper/Intro/Hearts").GetComponent<ToggleBar>();

        _dogButton = transform.Find("Wrapper/Dog").GetComponent<Button>();
        _catButton = transform.Find("Wrapper/Cat").GetComponent<Button>();
        _dogButton.onClick.SetListener(() => SelectPet(typeof(Dog)));
        _catButton.onClick.SetListener(() => SelectPet(typeof(Cat)));
        transform.Find("Wrapper/Text").GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("Animal.PetDisclaimer");

        // Both buttons start at the same 0.7 scale that AnimateChoice uses for the unselected
        // choice, so nothing jumps on the first selection.
        _dogButton.transform.localScale = Vector3.one * 0.7f;
        _catButton.transform.localScale = Vector3.one * 0.7f;

        _claimButton = transform.Find("Wrapper/Buttons/ClaimRewardButton").GetComponent<ButtonTransitionAnimator>();
        _claimButton.button.onClick.SetListener(ClaimRewardAndClose);
        _claimButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("UI.Claim");

        // Tapping the intro's own button rushes the speech animation.
        _questDescriptionButton.onClick.SetListener(_intro.Rush);

        _buttonDescription = transform.Find("Wrapper/Text").GetComponent<Text>();
        _buttonDescription.text = Utils.GetLocalized("Panel.PetSelection.Description");
    }
    //===================================================================
    protected override void ApplyObject(object obj)
    {
        SetTitle(Utils.GetLocalized("UI.Quest"));

        _quest = obj as Quest;

        // Requires obj to be a Quest, since a null result from the cast would throw here. The
        // visitor is looked up by the quest's category name, which also prefixes the two intro
        // sprite names: category X loads X0 and X1.
        _person = GameController.instance.persons[_quest.categoryName];
        _farmVisitorName.text = _person.visitorName;
        _hearts.SetLevel(_person.love);

        _intro.sprites = new System.Collections.Generic.List<Sprite>();
        _intro.sprites.Add(UIController.GetSprite(_quest.categoryName + "0"));
        _intro.sprites.Add(UIController.GetSprite(_quest.categoryName + "1"));
        _intro.image.sprite = _intro.sprites[0];

        // The typing animation plays only the first time a quest is shown; later shows set the
        // full text at once, because shown is set to true further down.
        if (_quest.shown)
            _intro.text.text = _quest.description;
        else
            _intro.Animate(_quest.description);

        _dogButton.gameObject.SetActive(true);
        _catButton.gameObject.SetActive(true);

        _quest.shown = true;

        // A pet chosen on an earlier show keeps the claim button active, because _selectedType is
        // not cleared between shows.
        _claimButton.button.interactable = _selectedType != null;
        _claimButton.SetPulseEnabled(_claimButton.button.interactable);
    }
    //===================================================================
    private void SelectPet(Type petType)
    {
        _selectedType = petType;
        // Running scale tweens are stopped before new ones start, so quick repeated taps don't
        // leave two interpolators working on one transform.
        StopTransformation(_dogButtonTransformer);
        StopTransformation(_catButtonTransformer);
        _dogButtonTransformer = AnimateChoice(_dogButton.transform, typeof(Dog).Equals(petType));
        _catButtonTransformer = AnimateChoice(_catButton.transform, typeof(Cat).Equals(petType));

        // The sound name comes from the type name: Dog gives dogSound.
        SoundManager.instance.Play(petType.Name.ToLower() + "Sound");

        _claimButton.button.interactable = true;
        _claimButton.SetPulseEnabled(true);
    }
    //===================================================================
    private TransformInterpolator AnimateChoice(Transform button, bool selected)
    {
        if (selected)
            button.GetComponentInChildren<PetSelectionAnimatorHelper>().OnClick();

        button.Find("Check").gameObject.SetActive(selected);

        // Each call builds a fresh interpolator that scales the chosen button to full size and the
        // other back to 0.7. The caller keeps it so the next selection can stop it.
        TransformInterpolator interpolator = new TransformInterpolator(button, new DecelerateInterpolator(2), 0.5f);

        interpolator.TransformScale(selected ? Vector3.one : (Vector3.one * 0.7f), 0);

        return interpolator;
    }
    //===================================================================
    private void StopTransformation(TransformInterpolator ti)
    {
        if (ti != null && ti.isTransforming)
            ti.Stop();
    }
    //===================================================================
    private void ClaimRewardAndClose()
    {
        if (!_petClaimed)
        {
            _petClaimed = true;

            GameController.dailyQuests.FinalizeQuest(_quest);
            // The hearts show the raised level at once, one above the love value read before
            // OnLove(1) adds it.
            _hearts.SetLevel(_person.love + 1);
            _person.OnLove(1);

            GameController.map.InstantiatePet(_selectedType);
            SoundManager.instance.Play("claimReward");

            Dismiss();
        }
    }
    //===================================================================
    protected override void OnDismiss()
    {
        base.OnDismiss();

        _dogButton.gameObject.SetActive(false);
        _catButton.gameObject.SetActive(false);
    }
    //===================================================================
}

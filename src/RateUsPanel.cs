using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the player for a rating. The bool given to ApplyObject picks the "major" or normal prompt.
/// Yes sets the ask counter to its maximum, opens the review request and fires ASK_FOR_REVIEW with
/// true. No on a normal prompt raises the counter by one and fires the event with false. No on a
/// major prompt only closes the panel.
/// </summary>
public class RateUsPanel : Panel {

    private Text _mainText;
    private Button _yesButton, _noButton;
    private Text _yesText, _nopeText;

    private bool _majorRating;

    public RateUsPanel() {}

    protected override void Awake() {
        _mainText = transform.Find("Wrapper/Text").GetComponent<Text>();
        _yesButton = transform.Find("Wrapper/Yes").GetComponent<Button>();
        _noButton = transform.Find("Wrapper/Nope").GetComponent<Button>();
        _yesText = _yesButton.GetComponentInChildren<Text>();
        _nopeText = _noButton.GetComponentInChildren<Text>();

        _yesButton.onClick.AddListener(() => OnYes());
        _noButton.onClick.AddListener(() => OnNope());

        _mainText.text = Utils.GetLocalized("UI.AskForRating");
        _yesText.text = Utils.GetLocalized("UI.Yes") + "!";
        _nopeText.text = Utils.GetLocalized("UI.No");

        // The texts and listeners are set up before the base Awake runs.
        base.Awake();
    }

    protected override void ApplyObject(object obj) {
        // The object must be a boxed bool. Any other type throws at this unboxing cast.
        _majorRating = (bool)obj;
        if (_majorRating) {
            _mainText.text = Utils.GetLocalized("UI.AskForRatingMajor");
        } else {
            _mainText.text = Utils.GetLocalized("UI.AskForRating");
        }
    }

    private void OnYes() {
        // The analytics label is "Yes-City" for the major prompt and "Yes-Farm" otherwise.
        MyGameAnalytics.LogDesign("ASK_FOR_RATING", "Yes" + (_majorRating ? "-City" : "-Farm"));

        // Putting the counter at its maximum marks that the player agreed to rate.
        GameController.playerPreferences.askForRatingAttempts = Values.ASK_FOR_RATING_ATTEMPTS_MAX;

        Utils.AskForReview();
        Events.Trigger(GameEvent.Type.ASK_FOR_REVIEW, true);

        Dismiss();
    }

    private void OnNope() {
        // A major prompt is closed with no analytics, no counter change and no event.
        if (_majorRating) {
            Dismiss();
        } else {
            MyGameAnalytics.LogDesign("ASK_FOR_RATING", "Nope");
            GameController.playerPreferences.askForRatingAttempts += 1;
            Events.Trigger(GameEvent.Type.ASK_FOR_REVIEW, false);

            Dismiss();
        }
    }

    public override bool IsInterruptingPanel() {
        return true;
    }

    public override bool IsPriorityPanel() {
        return true;
    }

    /// <summary>
    /// Ignores the title it is given and always passes an empty string, so this panel shows no
    /// title.
    /// </summary>
    public override void SetTitle(string title) {
        base.SetTitle(String.Empty);
    }
}

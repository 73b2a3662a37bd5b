using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the fish just caught with its weight and the experience earned; the catch reward is
/// collected when the panel closes, whether by the claim button or by tapping outside.
/// </summary>
public class FishCaughtPanel : WorldSpacePanel
{
    Button _claimButton;
    Text _infoText;
    Text _experienceText;
    Image _showcase;
    Reward _reward;

    protected override void Awake()
    {
        base.Awake();
        _infoText = transform.Find("InfoText").GetComponent<Text>();
        _showcase = transform.Find("Showcase").GetComponent<Image>();
        _claimButton = transform.Find("ClaimButton").GetComponent<Button>();
        _claimButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("UI.Claim");
        _experienceText = _claimButton.transform.Find("Experience/Text").GetComponent<Text>();
        Utils.SetListener(_claimButton.onClick, Dismiss);
    }

    protected override void ApplyObject(object obj)
    {
        Fish fish = obj as Fish;
        SetTitle(Utils.GetLocalized("Panel.FishCaught.Title"));
        UIController.DisplaySprite(fish.GetType(), _showcase);
        _infoText.text = string.Format("{0}\n{1}", Utils.GetLocalized("Fish." + fish.GetType().Name),
            Utils.GetLocalizedWeightDisplay(fish.mass));

        // A fish from the console comes with no catch of the boat, so no reward.
        FishingBoat boat = GameController.boat.fishingBoat;
        _reward = boat != null && boat.fishingController.reward != null && boat.fishingController.reward.active ? boat.fishingController.reward : null;
        _experienceText.text = _reward != null ? _reward.Count<Experience>().ToString() : "0";
        LockAppearance();
    }

    protected override void OnDismiss()
    {
        base.OnDismiss();
        // The active flag is cleared first, so the reward is collected only once.
        if (_reward != null && _reward.active)
        {
            _reward.active = false;
            _reward.Collect(_claimButton.transform.position);
            // The boat takes its rod back and shows its controls again.
            GameController.boat.fishingBoat.fishingController.ClaimFish();
        }
        _reward = null;
    }
}

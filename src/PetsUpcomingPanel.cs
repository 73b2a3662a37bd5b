/*
 * Welcome-gift panel for the pets feature, showing dog and cat buttons with a description. Opening
 * it clears the quest's attention flag and refreshes the HUD quest buttons. Clicking a pet plays
 * its selection animation and sound, and dismissing the panel hides both buttons until it is next
 * opened.
 */
using SmartLocalization;
using UnityEngine.UI;

public class PetsUpcomingPanel : TimeUpcomingFeaturePanel
{
    private Button _okButton;
    private Button _dogButton;
    private Button _catButton;
    private Text _description;
    protected override void Awake() {
        base.Awake();
        _okButton = transform.Find("Wrapper/OKButton").GetComponent<Button>();
        Utils.SetListener(_okButton.onClick, Dismiss);

        _dogButton = transform.Find("Wrapper/Dog").GetComponent<Button>();
        _catButton = transform.Find("Wrapper/Cat").GetComponent<Button>();
        _description = transform.Find("Wrapper/Description").GetComponent<Text>();

        _dogButton.onClick.AddListener(delegate { PetClick(_dogButton, typeof(Dog)); });
        _catButton.onClick.AddListener(delegate { PetClick(_catButton, typeof(Cat)); });
        _description.text = Utils.GetLocalized("Feature.Pets.Description");
    }

    protected override void ApplyObject(object obj) {
        base.ApplyObject (obj);
        (obj as Quest).needsAttention = false;
        UIController.hud.UpdateQuestButtons();

        _dogButton.gameObject.SetActive(true);
        _catButton.gameObject.SetActive(true);
        SetTitle(Utils.GetLocalized("UI.WelcomeGift"));
    }

    private void PetClick(Button button, System.Type petType) {
        button.GetComponentInChildren<PetSelectionAnimatorHelper>().OnClick();
        // The sound name is built from the lower-cased type name, so Dog plays "dogSound".
        SoundManager.instance.Play(petType.Name.ToLower() + "Sound");
    }

    protected override void OnDismiss() {
        base.OnDismiss();
        _dogButton.gameObject.SetActive(false);
        _catButton.gameObject.SetActive(false);
    }
}

/*
 * Fills the credits view's four text labels with localized strings once, when Unity wakes the
 * component. The view ignores any object passed to it, so the labels change only when Awake runs
 * again on a new instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsPanel : View
{
    private Transform _content;

    private Text _coreTeamLabel;
    private Text _restOfTeamLabel;
    private Text _specialThanksLabel;
    private Text _noAnimalsWereHarmed;

    private void Awake()
    {
        // Every label below is looked up by child name under this scroll content transform. If any
        // name is missing, Find returns null and the GetComponent call on it throws.
        _content = transform.Find("ListView/Viewport/Content").transform;

        _coreTeamLabel = _content.Find("CoreTeamLabel").GetComponent<Text>();
        _restOfTeamLabel = _content.Find("RestOfTeamLabel").GetComponent<Text>();
        _specialThanksLabel = _content.Find("SpecialThanksLabel").GetComponent<Text>();
        _noAnimalsWereHarmed = _content.Find("Other").GetComponent<Text>();

        _coreTeamLabel.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Panel.Settings.DorroNiaTeam");
        _restOfTeamLabel.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Panel.Settings.CoCreators");
        _specialThanksLabel.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Panel.Settings.SpecialThanks");
        _noAnimalsWereHarmed.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Panel.Settings.NoAnimalsWereHarmed");
    }

	/// <summary>
	/// Left empty: the credits text comes only from the loaded language, so nothing passed to the
	/// view is used.
	/// </summary>
	protected override void ApplyObject(object obj) {}
}

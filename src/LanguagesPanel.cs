/*
 * Lists one check button per supported language and switches the game's language when one is
 * clicked. Awake builds the buttons through a PrefabInstanceCreator and checks the one matching
 * the loaded culture. SetLanguage changes the language, updates the checks, closes the panel,
 * saves the code, and then reloads the game.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LanguagesPanel : View
{
    private Transform _content;

    /// <summary>
    /// Holds every button created in Awake so RefreshLanguageButtons can update their checks.
    /// </summary>
    private List<LanguageButton> _languageButtons = new List<LanguageButton>();

    private void Awake()
    {
        transform.Find("ListView/Viewport/Content/LabelBG/LanguagesLabel").GetComponent<Text>().text = Utils.GetLocalized("Panel.Settings.Languages");

        _content = transform.Find("ListView/Viewport/Content/Panel");

        var pic = new PrefabInstanceCreator(_content, Prefabs.UI_LANGUAGE_BUTTON, true);

        int index = 0;


        // Each language gets its own slot index, counting up from 0, and a local copy of its
        // culture is captured by the callback.
        foreach (var cultureInfo in SmartLocalization.LanguageManager.Instance.GetSupportedLanguages())
        {
            var currentCultureInfo = cultureInfo;
            var selectedLanguage = SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;
            pic.GetInstance(index++, (o) =>
            {
                var lb = o.GetComponent<LanguageButton>();
                _languageButtons.Add(lb);
                lb.SetLanguage(currentCultureInfo);
                lb.onClick.AddListener(() => {
                    SetLanguage(lb.cultureInfo);
                });
                // Only the button whose code equals the loaded culture's code starts checked; for
                // example, with "en" loaded, only the "en" button is checked.
                lb.isChecked = (lb.cultureInfo.languageCode == selectedLanguage);
            });
        }

        // Called once, after every supported language has been given an instance.
        pic.RemoveUnused();
    }

    /// <summary>
    /// The settings code is written and the state saved synchronously before ReloadGame, so the
    /// saved state already holds the new code when the reload starts.
    /// </summary>
    private void SetLanguage(SmartLocalization.SmartCultureInfo cultureInfo)
    {
        SmartLocalization.LanguageManager.Instance.ChangeLanguage(cultureInfo.languageCode);
        RefreshLanguageButtons(cultureInfo.languageCode);
        GetComponentInParent<Panel>().Dismiss();

        GameController.settings.languageCode = cultureInfo.languageCode;
        GameController.serializer.SaveStateSync();

        GameController.instance.ReloadGame();
    }

    private void RefreshLanguageButtons(string languageCode)
    {
        foreach (var btn in _languageButtons)
        {
            btn.isChecked = (btn.cultureInfo.languageCode == languageCode);
        }
    }

    protected override void ApplyObject(object obj) {}
}

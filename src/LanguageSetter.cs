/*
 * On Awake, keeps the language manager alive across scene loads and switches it to the device
 * culture or a default.
 */
using UnityEngine;
using SmartLocalization;
using UnityEngine.SceneManagement;

public class LanguageSetter : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        SetDefaultLanguage();
    }

    private void SetDefaultLanguage() {
        LanguageManager.SetDontDestroyOnLoad();
        var language = Utils.GetDeviceCultureOrDefault(LanguageManager.Instance);
        LanguageManager.Instance.ChangeLanguage(language);
    }
}

/*
 * A button for one language. SetLanguage stores the culture and writes its native name in a font
 * chosen by language code. It also displays the sprite named after the culture's English name plus
 * "Flag". It needs Awake to have run first.
 */
using SmartLocalization;
using UnityEngine.UI;

public class LanguageButton : CheckableButton
{
    SmartCultureInfo _cultureInfo;
    Image _flagImage;
    Text _languageText;

    protected override void Awake()
    {
        base.Awake();
     
        _flagImage = transform.Find("Image").GetComponent<Image>();
        _languageText = transform.Find("Text").GetComponent<Text>();
    }

    public void SetLanguage(SmartCultureInfo cultureInfo)
    {
        _cultureInfo = cultureInfo;
        _languageText.text = _cultureInfo.nativeName;
        _languageText.font = LocalizationAwareText.GetFontForLanguage(_cultureInfo.languageCode);
        UIController.DisplaySprite(_cultureInfo.englishName + "Flag", _flagImage);
    }

    public SmartCultureInfo cultureInfo
    {
        get 
        { 
            return _cultureInfo; 
        }
    }
}

/*
 * Swaps the font on a text component to match the current language when the object wakes. Chinese,
 * Japanese and Korean share one font. Polish and Russian share another. Every other language uses
 * the default.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LocalizationAwareText : MonoBehaviour {

    /// <summary>
    /// The "zh-CN" code maps to the Chinese font, but other Chinese codes such as "zh-TW" fall
    /// through to the default.
    /// </summary>
    public static Font GetFontForLanguage(string languageCode) {
        switch (languageCode) {
            case "zh-CN":
            case "ja":
            case "ko":
                return DynamicResources.instance.chineseFont;
            case "pl":
            case "ru":
                return DynamicResources.instance.eastEuropeFont;
            default:
                return DynamicResources.instance.defaultFont;
        }
    }

    public static DynamicResources.TMPAsset GetTextMeshProFontForLanuage(string languageCode) {
        switch (languageCode) {
            case "zh-CN":
            case "ja":
            case "ko":
                return DynamicResources.instance.chineseTextMeshProFont;
            case "pl":
            case "ru":
                return DynamicResources.instance.eastEuropeTextMeshProFont;
            default:
                return DynamicResources.instance.defaultTextMeshProFont;
        }
    }

    /// <summary>
    /// Checks UI Text first, then TextMeshProUGUI, then TextMesh. Only the first one found is
    /// changed, and an object with none of them is left as is.
    /// </summary>
    void Awake() {
        var languageCode = Utils.GetCurrentCulture(LanguageManager.Instance).languageCode;

        Text text = GetComponent<Text>();
        if (text == null) {
            TextMeshProUGUI tmproText = GetComponent<TextMeshProUGUI>();
            if (tmproText != null) {

                // Outline styling is detected only by the material name containing "Outline". The
                // check happens before the font changes, so the old material is the one read.
                var isOutlined = tmproText.fontSharedMaterial.name.Contains("Outline");

                var asset = GetTextMeshProFontForLanuage(languageCode);

                tmproText.font = asset.font;

                // If the language asset has no outline material, the current material is kept even
                // though the font changed.
                if (isOutlined && asset.outlineMaterial != null) {
                    tmproText.fontSharedMaterial = asset.outlineMaterial;
                }

            } else {

                TextMesh textMesh = GetComponent<TextMesh>();
                if (textMesh != null) {
                    textMesh.font = GetFontForLanguage(languageCode);
                    // A TextMesh renders with its font's own material, so the renderer must switch
                    // to the new font's material as well.
                    textMesh.GetComponent<Renderer>().sharedMaterial = textMesh.font.material;
                }
            }
        } else {
            text.font = GetFontForLanguage(languageCode);
        }
    }
}

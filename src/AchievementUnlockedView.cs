/*
 * Shows an achievement-unlocked notice: Awake caches the child Text elements by name, and
 * ApplyObject fills them with a localized heading and the achievement's title followed by its
 * level as a Roman numeral.
 */
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

public class AchievementUnlockedView : View {
    
    private Text _label;
    private Text _achievementName;
    private Image _achievementBadge;

    public AchievementUnlockedView () {
    }

	public void Awake() {
        _label = transform.Find("Label").GetComponent<Text>();
        _achievementName = transform.Find("AchievementName").GetComponent<Text>();
        _achievementBadge = transform.Find("Badge").GetComponent<Image>();
	}

	/// <summary>
	/// Takes the shown object as an Achievement. Level 2 with title "Harvest" displays "Harvest
	/// II".
	/// </summary>
	protected override void ApplyObject(object obj) {
        Achievement achievement = obj as Achievement;

        _label.text = Utils.GetLocalized("Panel.Achievement.Unlocked");
        _achievementName.text = $"{achievement.title} {CastArabicToRoman(achievement.level)}";
    }

    /// <summary>
    /// Only 1 and 2 are mapped. Every other value, including 0 or 5, yields "III".
    /// </summary>
    private string CastArabicToRoman(int value) {
        if (value == 1) return "I";
        if (value == 2) return "II";
        return "III";
    }
}

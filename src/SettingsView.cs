/*
 * Shows one of five settings sub-panels inside a single view and sets the enclosing Panel's title
 * to match. Awake routes tab changes back into ApplyObject with the tab index. Any int passed as
 * the object chooses the panel directly; otherwise the current tab is used. Each ApplyObject call
 * also refreshes the header state marker from the current player.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class SettingsView : View {
    private const int SETTINGS_GENERAL = 0;
    private const int SETTINGS_NOTIFICATIONS = 1;
    private const int SETTINGS_LANGUAGES = 2;
    private const int SETTINGS_CREDITS = 3;
    private const int SETTINGS_GUIDE = 4;

	/// <summary>
	/// Indexed by the SETTINGS_* constants, so the order here must match them. ApplyObject reads
	/// this array with the panel number, and any number above 4 throws there.
	/// </summary>
	static string[] TITLE_KEYS = new string[] {
		"Panel.Settings.Title",
		"Panel.Settings.Notifications",
		"Panel.Settings.Languages",
		"Panel.Settings.Credits",
		"Panel.Help.Help",
	};

	private Transform _generalSettingsPanel;
	private Transform _notificationsPanel;
	private Transform _languagesPanel;
	private Transform _creditsPanel;
	private Transform _guidePanel;

	private TabGroup _tabs;
	private PlayerStateMarker _stateErrorMarker;

	protected void Awake() {
		_tabs = transform.Find("Header/Categories").GetComponent<TabGroup>();
		_tabs.onTabChanged = OnTabChanged;

		_generalSettingsPanel = transform.Find("Content/GeneralSettingsPanel");
		_notificationsPanel = transform.Find("Content/NotificationsPanel");
		_languagesPanel = transform.Find("Content/LanguagesPanel");
		_creditsPanel = transform.Find("Content/CreditsPanel");
		_guidePanel = transform.Find("Content/GuidePanel");
		_stateErrorMarker = transform.Find("Header/StateMarker").GetComponent<PlayerStateMarker>();
	}

	protected override void ApplyObject(object obj) {
		_stateErrorMarker.SetState(PlayerStateMarker.ResolveState(GameController.playerManager.player));

		// A negative current tab means none is selected, so the general panel (0) is used.
		int panelNumber = _tabs.current < 0 ? 0 : _tabs.current;

		// Non-int objects, including null, leave the tab-based number in place. For example,
		// passing 2 shows the languages panel, but this code does not move the tab selection.
		if (obj != null && obj is int) {
			panelNumber = (int) obj;
		}

		ChangePanelsVisibility(panelNumber);
		GetComponentInParent<Panel>().SetTitle(Utils.GetLocalized(TITLE_KEYS[panelNumber]));
	}
	
	/// <summary>
	/// Exactly one panel is active when the number is 0 to 4. Any other value hides all five.
	/// </summary>
	private void ChangePanelsVisibility(int panelNumber) {
		_generalSettingsPanel.gameObject.SetActive(panelNumber == SETTINGS_GENERAL);
		_notificationsPanel.gameObject.SetActive(panelNumber == SETTINGS_NOTIFICATIONS);
		_languagesPanel.gameObject.SetActive(panelNumber == SETTINGS_LANGUAGES);
		_creditsPanel.gameObject.SetActive(panelNumber == SETTINGS_CREDITS);
		_guidePanel.gameObject.SetActive(panelNumber == SETTINGS_GUIDE);
	}

    /// <summary>
    /// The tab index is boxed as an int, so it takes the override branch in ApplyObject.
    /// </summary>
    private void OnTabChanged(CheckableButton b, int index) {
		ApplyObject(index);
    }

}

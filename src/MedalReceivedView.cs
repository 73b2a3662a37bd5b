/*
 * News-feed row for a special-event medal: the title and icon are looked up from the medal's enum
 * name, as UI.Medals.{name} and Medal{name}.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Vista de News Feed utilizada para madallas obtenidas en eventos especiales.
/// </summary>
public class MedalReceivedView : View {

	private Text _eventName;
	public Image _medalIcon;

	void Awake() {
		_eventName = transform.Find("EventName").GetComponent<Text>();
		_medalIcon = transform.Find("MedalImage/Icon").GetComponent<Image>();
		// The generic label is cleared, leaving the event name as the only text.
		transform.Find("Label").GetComponent<Text>().text = null;
	}

	protected override void ApplyObject(object obj) {
		GlobalEventMetrics.Medal medal = (GlobalEventMetrics.Medal)obj;
		_eventName.text = Utils.GetLocalized("UI.Medals.New", Utils.GetLocalized(string.Format("UI.Medals.{0}", medal.ToString())));
		UIController.DisplaySprite("Medal" + medal.ToString(),_medalIcon);
	}
}

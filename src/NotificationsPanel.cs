/*
 * Builds one toggle row under the list content for each value of Notifications.NOTIF_TYPE, reusing
 * or creating rows by index through PrefabInstanceCreator and then calling RemoveUnused on it.
 * Each toggle starts from the state GameController.notifications reports for its type, shows a
 * localized title, and writes any change back through ChangeNotifSettings. The panel takes no
 * object, so ApplyObject does nothing.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class NotificationsPanel : View {
	private Transform _content;
	private Text _notificationsLabel;

	void Awake() {
		_content = transform.Find("ListView/Viewport/Content/Notifications").transform;
		_notificationsLabel = transform.Find("ListView/Viewport/Content/LabelBG/NotificationsLabel").GetComponent<Text>();
		_notificationsLabel.text = LanguageManager.Instance.GetTextValue("Panel.Settings.Notifications");

		PrefabInstanceCreator instancer = new PrefabInstanceCreator(_content, Prefabs.UI_TOGGLE, true);

		int index = 0;
		foreach (Notifications.NOTIF_TYPE notifType in System.Enum.GetValues(typeof(Notifications.NOTIF_TYPE))) {
			Notifications.NOTIF_TYPE r = notifType;	// for using in the lambda below
			// The index increases once per enum value, so the row order follows the order that
			// Enum.GetValues returns.
			instancer.GetInstance(index++, delegate(Transform o) {
				Toggle toggle = o.GetComponent<Toggle>();
				toggle.isOn = GameController.notifications.GetNotificationsActive(r);
				// The key is built from the enum name, so a value named X reads
				// "Notifications.X.name". The format string has no placeholders, so the null
				// argument leaves it unchanged.
				string titleKey = string.Format("Notifications."+r.ToString()+".name", (object)null);
				toggle.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue(titleKey);

				// The listener captures the per-iteration copy r, so each toggle updates only its
				// own notification type.
				toggle.onValueChanged.AddListener(delegate(bool value) {
					ChangeNotifSettings(r, value);
				});
			});
		}

		instancer.RemoveUnused();
	}

	protected override void ApplyObject(object obj) {
		// Nothing to do
	}

	private void ChangeNotifSettings(Notifications.NOTIF_TYPE notifType, bool value) {
		GameController.notifications.SetNotificationsActive(notifType, value);
	}
}

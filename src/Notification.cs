/*
 * Builds localized body text and schedules a local notification through the native plugin as soon
 * as it is constructed. The body comes from a per-type text entry. A "{0}" in that text is filled
 * with the upcoming issue of a matching pet, or with the localized name of a product or building
 * type. The stored plugin notification lets Cancel remove the scheduled alert later.
 */
using System;
using System.Linq;

using UnityEngine;

using SmartLocalization;

using VoxelBusters.NativePlugins;

public class Notification {
	private Notifications.NOTIF_TYPE _id;
	private Type _obj;
	private string _description;
	private DateTime _fireDate;
	private CrossPlatformNotification _notification;

	public Notification(Notifications.NOTIF_TYPE id, Type obj, DateTime firedate) {
		_id = id;
		_obj = obj;
		_fireDate = firedate;
		// The description must be built before Register, because it becomes the alert body.
		_description = GetDescription();
		Register();
	}
	
	public void Cancel() {
		NPBinding.NotificationService.CancelLocalNotification(_notification.GetNotificationID());
	}

	/// <summary>
	/// Calling this again schedules another notification and overwrites the stored one, so Cancel
	/// then removes only the latest.
	/// </summary>
	public void Register() {
		_notification = new CrossPlatformNotification() {
			FireDate = _fireDate,
			AlertBody = _description,
			SoundName = "default",
			iOSProperties = new CrossPlatformNotification.iOSSpecificProperties(),
			AndroidProperties = new CrossPlatformNotification.AndroidSpecificProperties() {
				ContentTitle = GameController.GetAppName(),
				LargeIcon = "notification_big.png"
			},
		};
		NPBinding.NotificationService.ScheduleLocalNotification(_notification);
	}

	private void Yell() {
	}

	public override string ToString() {
		return string.Format("Type: {0}, obj: {1}, fireDate: {2}, desc: {3}", _id.ToString(), obj, _fireDate.ToLongDateString() + " " + _fireDate.ToLongTimeString(), _description);
	}

	/// <summary>
	/// Looks up "Notifications.&lt;type&gt;". Text without "{0}", or with no related type, is
	/// returned unchanged. For pets, "{0}" becomes the lowercased first letter plus the rest of the
	/// localized "Pet.&lt;state&gt;". For other types it becomes the text for "Product." or
	/// "Building." plus the type's ToString().
	/// </summary>
	private string GetDescription() {
		string output = LanguageManager.Instance.GetTextValue(string.Format("Notifications.{0}", _id.ToString()));
		if (output.Contains("{0}") && _obj != null) {
			string keySuffix = string.Empty;
			if (_id == Notifications.NOTIF_TYPE.PETS) { //pets notification
				// FirstOrDefault() yields null when no animal matches _obj, which the null check
				// below covers.
				Pet pet = (Pet)GameController.animals.Where(a => { return a.GetType().IsAssignableFrom(_obj); }).FirstOrDefault();
				if (pet != null) {
					Pair<Pet.State, int> issue = pet.GetUpcomingIssue();
					keySuffix = Utils.FirstCharToLower(LanguageManager.Instance.GetTextValue("Pet." + issue.value1.ToString()));
				}
			} else { //building notification
				string keyPrefix = string.Empty;
				// Product types are checked first, so a type matching both groups gets the
				// "Product." prefix. A type matching neither is looked up with no prefix.
				if (typeof(EssentialProduct).IsAssignableFrom(_obj) || typeof(AnimalProduct).IsAssignableFrom(_obj) || typeof(Producable).IsAssignableFrom(_obj)) {
					keyPrefix = "Product.";
				} else if (typeof(Building).IsAssignableFrom(_obj)) {
					keyPrefix = "Building.";
				}
				keySuffix = LanguageManager.Instance.GetTextValue(keyPrefix + _obj.ToString());
			}
			// When no pet matches, keySuffix is still empty and "{0}" is simply removed.
			output = output.Replace("{0}", keySuffix);
		}

		return output;
	}

	public Type obj {
		get { return _obj; }
	}

	public DateTime fireDate {
		get { return _fireDate; }
	}
}

// Stand-in for VoxelBusters local notifications (VoxelBusters.NativePlugins): keeps the scheduled notifications in a list that can be read back; nothing is ever delivered.
using System;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
	[Flags]
	public enum NotificationType { Badge = 1, Sound = 2, Alert = 4 }

	public class CrossPlatformNotification
	{
		internal string id;

		public string AlertBody { get; set; }
		public DateTime FireDate { get; set; }
		public string SoundName { get; set; }
		public iOSSpecificProperties iOSProperties { get; set; }
		public AndroidSpecificProperties AndroidProperties { get; set; }

		public string GetNotificationID() { return id; }

		public class iOSSpecificProperties { }

		public class AndroidSpecificProperties
		{
			public string ContentTitle { get; set; }
			public string LargeIcon { get; set; }
		}
	}

	public class NotificationService
	{
		readonly List<CrossPlatformNotification> _scheduled = new List<CrossPlatformNotification>();
		int _lastId;

		public void RegisterNotificationTypes(NotificationType notificationTypes) { }

		public string ScheduleLocalNotification(CrossPlatformNotification notification)
		{
			notification.id = (++_lastId).ToString();
			_scheduled.Add(notification);
			return notification.id;
		}

		public void CancelLocalNotification(string notificationID) { _scheduled.RemoveAll(n => n.id == notificationID); }

		public void CancelAllLocalNotification() { _scheduled.Clear(); }

		// Clears delivered notifications; none are ever delivered here.
		public void ClearNotifications() { }

		public IList<CrossPlatformNotification> GetScheduledNotifications() { return _scheduled.ToArray(); }
	}
}

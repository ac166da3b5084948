// Stand-in for Prime31's Etcetera plug-in for Android (EtceteraAndroid, EtceteraAndroidManager,
// AndroidNotificationConfiguration): native alerts, permissions, notifications, review page and e-mail composer.
// Calls are recorded; nothing is shown. Permissions are denied unless a test grants them (TestGrantPermission);
// a request answers on a later frame. An alert answers through the manager's events when a test or the host
// presses one of its buttons (TestPressAlertButton).
using System;
using System.Collections.Generic;
using Stubs;

namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string smallIcon;
		public string largeIcon;
		public int color;
		public bool sound;
		public string soundUri;
		public int requestCode;
		public int cancelsNotificationId;

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
		}
	}

	public static class EtceteraAndroidManager
	{
		[Serializable]
		public class PermissionsResult
		{
			public string[] permissions;
			public bool[] grantResults;
		}

		public static event Action<string> alertButtonClickedEvent;
		public static event Action alertCancelledEvent;	// never raised: no test dismisses an alert
		public static event Action<PermissionsResult> onRequestPermissionsResultEvent;

		internal static void AlertButtonClicked(string button)
		{
			if (alertButtonClickedEvent != null)
			{
				alertButtonClickedEvent(button);
			}
		}

		internal static void PermissionsAnswered(PermissionsResult result)
		{
			if (onRequestPermissionsResultEvent != null)
			{
				onRequestPermissionsResultEvent(result);
			}
		}
	}

	public static class EtceteraAndroid
	{
		/// Every call that asked the device for something, in order ("showAlert:title", "openReviewPage", ...).
		public static readonly List<string> Calls = new List<string>();
		/// Notifications scheduled and not cancelled, by id.
		public static readonly Dictionary<int, AndroidNotificationConfiguration> Notifications = new Dictionary<int, AndroidNotificationConfiguration>();
		/// The buttons of the alert on screen (null when none).
		public static string[] AlertButtons { get; private set; }

		private static readonly HashSet<string> s_granted = new HashSet<string>();
		private static int s_nextNotificationId = 1;

		/// A test's own call: the user grants this permission (full name, e.g. "android.permission.CAMERA").
		public static void TestGrantPermission(string permission)
		{
			s_granted.Add(permission);
		}

		/// A test's or the host's call: presses the alert's button with this text.
		public static void TestPressAlertButton(string button)
		{
			AlertButtons = null;
			EtceteraAndroidManager.AlertButtonClicked(button);
		}

		/// Back to the start: nothing granted, recorded or on screen.
		public static void TestReset()
		{
			s_granted.Clear();
			Calls.Clear();
			Notifications.Clear();
			AlertButtons = null;
		}

		public static bool checkSelfPermission(string permission)
		{
			return s_granted.Contains(permission);
		}

		public static void requestPermissions(string[] permissions, int requestCode)
		{
			Calls.Add("requestPermissions:" + string.Join(",", permissions));
			EtceteraAndroidManager.PermissionsResult result = new EtceteraAndroidManager.PermissionsResult { permissions = permissions, grantResults = new bool[permissions.Length] };
			for (int i = 0; i < permissions.Length; i++)
			{
				result.grantResults[i] = s_granted.Contains(permissions[i]);
			}
			Later.Call(() => EtceteraAndroidManager.PermissionsAnswered(result));
		}

		public static void showAlert(string title, string message, string positiveButton)
		{
			Calls.Add("showAlert:" + title);
			AlertButtons = new string[] { positiveButton };
		}

		public static void showAlert(string title, string message, string positiveButton, string negativeButton)
		{
			Calls.Add("showAlert:" + title);
			AlertButtons = new string[] { positiveButton, negativeButton };
		}

		public static void openReviewPageInPlayStore(bool isAmazonAppStore)
		{
			Calls.Add("openReviewPageInPlayStore");
		}

		public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
		{
			Calls.Add("showEmailComposer:" + toAddress + ":" + subject);
		}

		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			int id = s_nextNotificationId++;
			Notifications[id] = config;
			return id;
		}

		public static void cancelNotification(int notificationId)
		{
			List<int> ids = new List<int>();
			foreach (KeyValuePair<int, AndroidNotificationConfiguration> pair in Notifications)
			{
				if (pair.Key == notificationId || pair.Value.cancelsNotificationId == notificationId)
				{
					ids.Add(pair.Key);
				}
			}
			foreach (int id in ids)
			{
				Notifications.Remove(id);
			}
		}
	}
}

using System;
using Prime31;

/// <summary>
/// The game's notifications: the player's permission to be notified (asked of the OS through Etcetera, kept in
/// GameSave's notification state) and the local reminders set when the app is left, each by its own scheduler:
/// the next lucky sling (and a weekly one), the next new prizes, the daily challenge's rollover and the live events.
/// Reminders are cleared when the app opens and set again each time it is left, only while the player accepts them.
/// </summary>
public class ProtoPush
{
	/// <summary>
	/// Requested only on a denied check; once granted, the saved choice is set to ACCEPTED without
	/// asking.
	/// </summary>
	private const string PERMISSION_NOTIFICATIONS = "android.permission.POST_NOTIFICATIONS";
	private const int WEEKLY_REMINDER_DAYS = 7;

	public void Init()
	{
		// Reminders set when the app was last left are dropped on open, so none fires while the
		// game runs.
		NativeUtils.NotificationClearPending();
	}

	/// <summary>Nothing to do each frame: the OS answers through the Etcetera events.</summary>
	public void Update()
	{
	}

	public void Destroy()
	{
		// Drops a handler left by a request still pending, so a late answer no longer reaches this
		// object.
		EtceteraAndroidManager.onRequestPermissionsResultEvent -= OnPermissionsResult;
	}

	public bool NotificationPermissionsGranted()
	{
		return EtceteraAndroid.checkSelfPermission(PERMISSION_NOTIFICATIONS);
	}

	/// <summary>Asks the OS to let the game notify; the player's choice is already ACCEPTED when it grants it.</summary>
	public void RegisterPushWithOS()
	{
		if (NotificationPermissionsGranted())
		{
			Game.Save.SetNotificationState(GameSave.NotificationState.ACCEPTED);
		}
		else
		{
			// Removed before added, so asking twice still leaves one handler and one state change
			// per answer.
			EtceteraAndroidManager.onRequestPermissionsResultEvent -= OnPermissionsResult;
			EtceteraAndroidManager.onRequestPermissionsResultEvent += OnPermissionsResult;
			EtceteraAndroid.requestPermissions(new string[] { PERMISSION_NOTIFICATIONS }, 0);
		}
	}

	private void OnPermissionsResult(EtceteraAndroidManager.PermissionsResult result)
	{
		// The answer may name other permissions; grantResults follows the order of permissions, so
		// the same index gives this one's result.
		int i = Array.IndexOf(result.permissions, PERMISSION_NOTIFICATIONS);
		if (i >= 0)
		{
			EtceteraAndroidManager.onRequestPermissionsResultEvent -= OnPermissionsResult;
			Game.Save.SetNotificationState(result.grantResults[i] ? GameSave.NotificationState.ACCEPTED : GameSave.NotificationState.DECLINED_REQUESTED);
		}
	}

	public void UnregisterForPush()
	{
		NativeUtils.NotificationClearPending();
	}

	/// <summary>Sets the reminders again from each scheduler (the app is being left).</summary>
	public void UpdateLocalNotifications()
	{
		// Cleared before the check, so when the player no longer accepts or the OS permission is
		// gone, no earlier reminder remains.
		NativeUtils.NotificationClearPending();
		if (Game.Save.GetNotificationState() != GameSave.NotificationState.ACCEPTED || !NotificationPermissionsGranted())
		{
			return;
		}

		DateTime now = DateTime.Now;
		if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered("firstPrizeWheel"))
		{
			string title = StringTable.Localise(TermDefines.NOTE_LUCKY_SLING_TITLE);
			string body = StringTable.Localise(TermDefines.NOTE_LUCKY_SLING_MSG);
			TimeSpan tillLuckySling = Game.Offers.GetTimeTillRolloverPrizeWheel();
			// A rollover already due sets no reminder; the weekly one is set regardless, seven
			// days from now.
			if (tillLuckySling.TotalSeconds > 0)
			{
				NativeUtils.NotificationSet(NotificationDefines.NOTIFY_ID_LUCKY_SLING, body, title, NotificationDefines.NOTIFY_SOUND_LUCKY_SLING,
				                            NotificationDefines.NOTIFY_ICON, 1, NativeUtils.AdjustPushToReasonableTime(now + tillLuckySling), now);
			}
			NativeUtils.NotificationSet(NotificationDefines.NOTIFY_ID_LUCKY_SLING_WEEKLY, body, title, NotificationDefines.NOTIFY_SOUND_LUCKY_SLING,
			                            NotificationDefines.NOTIFY_ICON, 1, NativeUtils.AdjustPushToReasonableTime(now.AddDays(WEEKLY_REMINDER_DAYS)), now);
		}

		TimeSpan tillPrizes = Game.Offers.GetTimeTillRolloverNewPrizes();
		if (tillPrizes.TotalSeconds > 0)
		{
			string prizes = Game.Offers.GetNotificationTextPrizes();
			// Null or empty prize text falls back to the generic localised message.
			if (!prizes.NotNullOrEmpty())
			{
				prizes = StringTable.Localise(TermDefines.NOTE_PRIZES_MSG);
			}
			NativeUtils.NotificationSet(NotificationDefines.NOTIFY_ID_PRIZES, prizes, StringTable.Localise(TermDefines.NOTE_PRIZES_TITLE), NotificationDefines.NOTIFY_SOUND_PRIZES,
			                            NotificationDefines.NOTIFY_ICON, 1, NativeUtils.AdjustPushToReasonableTime(now + tillPrizes), now);
		}

		Game.DailyChallengeManager.SetNotificationChallengeRollover();
		Game.LiveEvents.SetLocalNotifications();
	}
}

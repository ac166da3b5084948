/*
 * Wraps Android and platform calls for the game: permission checks and requests, native alerts,
 * the rate-us flow, store, social and support links, notifications, screenshot sharing, and device
 * and OS queries. Native alerts share one pending callback with the OK label and two event
 * handlers; showing an alert subscribes the handlers, and whichever handler fires first reports
 * the result, clears the callback and unsubscribes both. The rate-us flow runs from
 * ShowRateAppDialog through OnRatePopUpClose, and possibly on to OnRatePopUpNegative and the
 * feedback email. The reminder it saves is the session threshold that IsTimeForRateUs checks.
 */
using UnityEngine;
using System;
using Prime31;
using ExtensionMethods;
using I2.Loc;
using UnityEngine.Networking;

public static class NativeUtils
{
    public delegate void RateUsDismissedEvent(DialogResult result);

    /// <summary>
    /// Holds the fallback URL from the last OpenUrl call, or null if none was given. OpenUrl
    /// overwrites it on every call.
    /// </summary>
    static public string m_backupUrl;

    /// <summary>
    /// A non-null value means a native alert is on screen. Both ShowMessage methods refuse to open
    /// a second alert until the click or cancel handler sets it back to null.
    /// </summary>
    static private System.Action<DialogResult> OnNativeAlertResult;
    /// <summary>
    /// The OK label of the alert on screen. OnNativeAlertClicked compares the clicked button's
    /// label with it to choose between YES and NO.
    /// </summary>
    static private string m_nativeAlertOkString;

    /// <summary>
    /// Joined with an enum name to form the Android permission string.
    /// </summary>
    private const string AndroidPermissionPrefix = "android.permission.";

    public enum AndroidPermission
    {
        ACCESS_LOCATION_EXTRA_COMMANDS,
        ACCESS_NETWORK_STATE,
        ACCESS_NOTIFICATION_POLICY,
        ACCESS_WIFI_STATE,
        ACCESS_WIMAX_STATE,
        BLUETOOTH,
        BLUETOOTH_ADMIN,
        BROADCAST_STICKY,
        CHANGE_NETWORK_STATE,
        CHANGE_WIFI_MULTICAST_STATE,
        CHANGE_WIFI_STATE,
        CHANGE_WIMAX_STATE,
        DISABLE_KEYGUARD,
        EXPAND_STATUS_BAR,
        FLASHLIGHT,
        GET_PACKAGE_SIZE,
        INTERNET,
        KILL_BACKGROUND_PROCESSES,
        MODIFY_AUDIO_SETTINGS,
        NFC,
        READ_SYNC_SETTINGS,
        READ_SYNC_STATS,
        RECEIVE_BOOT_COMPLETED,
        REORDER_TASKS,
        REQUEST_INSTALL_PACKAGES,
        SET_TIME_ZONE,
        SET_WALLPAPER,
        SET_WALLPAPER_HINTS,
        SUBSCRIBED_FEEDS_READ,
        TRANSMIT_IR,
        USE_FINGERPRINT,
        VIBRATE,
        WAKE_LOCK,
        WRITE_SYNC_SETTINGS,
        SET_ALARM,
        INSTALL_SHORTCUT,
        UNINSTALL_SHORTCUT,
        READ_CALENDAR,
        WRITE_CALENDAR,
        CAMERA,
        READ_CONTACTS,
        WRITE_CONTACTS,
        GET_ACCOUNTS,
        ACCESS_FINE_LOCATION,
        ACCESS_COARSE_LOCATION,
        RECORD_AUDIO,
        READ_PHONE_STATE,
        CALL_PHONE,
        READ_CALL_LOG,
        WRITE_CALL_LOG,
        ADD_VOICEMAIL,
        USE_SIP,
        PROCESS_OUTGOING_CALLS,
        BODY_SENSORS,
        SEND_SMS,
        READ_SMS,
        RECEIVE_SMS,
        RECEIVE_WAP_PUSH,
        RECEIVE_MMS,
        READ_EXTERNAL_STORAGE,
        WRITE_EXTERNAL_STORAGE,
        UNDEFINED
    };

    public enum LicenseState
    {
        UNCHECKED,
        OK,
        INVALID
    }

    /// <summary>
    /// GetLicenseState returns this value as it is stored. It starts as UNCHECKED.
    /// </summary>
    static private LicenseState m_licenseState = LicenseState.UNCHECKED;

    /// <summary>
    /// Turns the enum into its full permission string and asks the plugin whether the app already
    /// holds that permission. The result is logged before it is returned.
    /// </summary>
    public static bool CheckAndroidPermission(AndroidPermission permission)
    {
        string perm = GetFullPermissionString(permission);

        var hasPermission = EtceteraAndroid.checkSelfPermission(perm);

        Debug.Log("Checking Permission " + perm + " " + hasPermission);

        return hasPermission;
    }

    /// <summary>
    /// The enum name is used as it stands: CAMERA becomes "android.permission.CAMERA", and
    /// UNDEFINED becomes "android.permission.UNDEFINED".
    /// </summary>
    public static string GetFullPermissionString(AndroidPermission permission)
    {
        return AndroidPermissionPrefix + permission.ToString();
    }

    public static void RequestAndroidPermissions(AndroidPermission[] permissions, System.Action<EtceteraAndroidManager.PermissionsResult> resultCallback)
    {
        Debug.Log("RequestAndroidPermissions");

        // The callback stays subscribed after the result arrives. Each call adds one more
        // subscription, so the caller must pass the same delegate to
        // ClearPermissionsRequestCallback, or later results will reach it again.
        EtceteraAndroidManager.onRequestPermissionsResultEvent += resultCallback;

        string[] permStrings = new string[permissions.Length];
        for (int i = 0; i < permissions.Length; ++i)
        {
            permStrings[i] = GetFullPermissionString(permissions[i]);
        }

        // Every request uses request code 1.
        EtceteraAndroid.requestPermissions(permStrings, 1);
    }

    public static void ClearPermissionsRequestCallback(System.Action<EtceteraAndroidManager.PermissionsResult> resultCallback)
    {
        EtceteraAndroidManager.onRequestPermissionsResultEvent -= resultCallback;
    }

    /// <summary>
    /// Reads Build.VERSION.SDK_INT through JNI. It returns 0 if any of the JNI calls throws, so
    /// callers should read 0 as "unknown".
    /// </summary>
    public static int GetAndroidSDKLevel()
    {
        try
        {
            var clazz = AndroidJNI.FindClass("android/os/Build$VERSION");
            var fieldID = AndroidJNI.GetStaticFieldID(clazz, "SDK_INT", "I");
            var sdkLevel = AndroidJNI.GetStaticIntField(clazz, fieldID);

            return sdkLevel;
        }
        catch (Exception ex)
        {
        }

        return 0;
    }

    public static LicenseState GetLicenseState()
    {
        return m_licenseState;
    }

    public static void Init()
    {
    }

    /// <summary>
    /// Moves a push time into the window from 08:00 to 21:59. An hour of 0–7 moves forward to hour
    /// 8 and keeps its minutes and seconds: 05:30 becomes 08:30. An hour of 22 or 23 becomes
    /// 08:00:00 the next day: 23:15 on the 4th becomes 08:00 on the 5th. Any other time is returned
    /// unchanged.
    /// </summary>
    static public System.DateTime AdjustPushToReasonableTime(System.DateTime pCurrentPushTime)
    {
        System.DateTime pAdjusted = pCurrentPushTime;

        if (pCurrentPushTime.Hour < 8)
        {
            pAdjusted = pAdjusted.AddHours(8 - pCurrentPushTime.Hour);
        }
        else if (pCurrentPushTime.Hour > 21)
        {
            pAdjusted = pAdjusted.AddDays(1);
            pAdjusted = new System.DateTime(pAdjusted.Year, pAdjusted.Month, pAdjusted.Day, 8, 0, 0);
        }
        return pAdjusted;
    }

    public static void ShowMessageWithCancel(string title, string message, string ok, string cancel, System.Action<DialogResult> OnOk)
    {
        // If an alert is already pending, the call does nothing and OnOk is never invoked.
        if (OnNativeAlertResult == null)
        {
            if (Application.isEditor)
            {
                Debug.Log("ShowMessage: " + title + " " + message);
            }

            OnNativeAlertResult = OnOk;
            m_nativeAlertOkString = ok;

            EtceteraAndroidManager.alertButtonClickedEvent += OnNativeAlertClicked;
            EtceteraAndroidManager.alertCancelledEvent += OnNativeAlertCancelled;

            EtceteraAndroid.showAlert(title, message, ok, cancel);
        }
    }

    static private void OnNativeAlertClicked(string buttonClicked)
    {
        if (OnNativeAlertResult != null)
        {
            // The OK button is recognised by its label, so a clicked label equal to the stored OK
            // string gives YES, and any other label gives NO.
            if (buttonClicked.CompareTo(m_nativeAlertOkString) == 0)
            {
                OnNativeAlertResult(DialogResult.YES);
            }
            else
            {
                OnNativeAlertResult(DialogResult.NO);
            }
        }
        // Clearing the callback and removing both handlers lets the next alert be shown, and it
        // stops a late cancel event from firing the old callback.
        OnNativeAlertResult = null;
        EtceteraAndroidManager.alertButtonClickedEvent -= OnNativeAlertClicked;
        EtceteraAndroidManager.alertCancelledEvent -= OnNativeAlertCancelled;
    }
    static private void OnNativeAlertCancelled()
    {
        // A dismissal without a button press is reported as NO.
        if (OnNativeAlertResult != null)
        {
            OnNativeAlertResult(DialogResult.NO);
        }
        OnNativeAlertResult = null;
        EtceteraAndroidManager.alertButtonClickedEvent -= OnNativeAlertClicked;
        EtceteraAndroidManager.alertCancelledEvent -= OnNativeAlertCancelled;
    }
    public static void ShowMessage(string title, string message, System.Action<DialogResult> OnOk = null)
    {
        if (Application.isEditor)
        {
            Debug.Log("ShowMessage: " + title + " " + message);
        }

        if (OnNativeAlertResult == null)
        {
            // A null OnOk is replaced by a no-op, so the pending-alert guard still blocks other
            // alerts while this one is on screen. The OK label comes from the localised "GAME/OK"
            // string, so the click handler can tell that button apart.
            OnNativeAlertResult = OnOk ?? (r => { });
            m_nativeAlertOkString = StringTable.Localise("GAME/OK");
            EtceteraAndroidManager.alertButtonClickedEvent += OnNativeAlertClicked;
            EtceteraAndroidManager.alertCancelledEvent += OnNativeAlertCancelled;
            EtceteraAndroid.showAlert(title, message, m_nativeAlertOkString);
        }
    }

    // Make RateMe restart after a number of sessions
    public static void SetRateUsReminder()
    {
        // Stores the session count at which prompting may resume. With 12 sessions and a
        // requestInterval of 5 it stores 17, and IsTimeForRateUs becomes true from session 18,
        // provided at least 3 contiguous sessions have been played.
        Game.Save.SetIntValue(GameSave.KeyInt.NEXT_RATE_US_PROMPT, (int)Game.Stats.GetStatPersistent("sessions") + (int)Game.Instance.RateUsStrings.requestInterval);
    }

    /// <summary>
    /// Handles the buttons of the dialog built in ShowRateAppDialog: BUTTON_0 rates, BUTTON_1
    /// declines and BUTTON_2 sets a reminder. Any other value keeps the default NO. The chosen
    /// result is saved as RATE_US_STATUS in every case.
    /// </summary>
    public static void OnRatePopUpClose(UIDialog.ButtonPressed button)
    {
        DialogResult result = DialogResult.NO;
        switch (button)
        {
            case UIDialog.ButtonPressed.BUTTON_0:
                result = DialogResult.RATED;
                Debug.Log("Sending to Rate Page");
                // Passes true to the store-page call when the SKU is "amazon", and false
                // otherwise.
                EtceteraAndroid.openReviewPageInPlayStore(Game.Instance.SKU == "amazon");
                break;
            case UIDialog.ButtonPressed.BUTTON_1:
                result = DialogResult.DECLINED;
                // Declining opens a second dialog whose BUTTON_0 is the feedback button, and
                // OnRatePopUpNegative handles that dialog's result.
                Game.UI.Dialog.ShowDialog(Game.Instance.RateUsStrings.negativeTitle, Game.Instance.RateUsStrings.message_nagative, OnRatePopUpNegative, "GAME/RATE_GAME_FEEDBACK_BUTTON", "GAME/BACK", null, UIDialog.LocaliseFlags.ALL,false, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerPandaCry));
                break;
            case UIDialog.ButtonPressed.BUTTON_2:
                result = DialogResult.REMIND;
                NativeUtils.SetRateUsReminder();
                break;
        }

        Game.Save.SetIntValue(GameSave.KeyInt.RATE_US_STATUS, (int)result);
    }

    public static void OnRatePopUpNegative(UIDialog.ButtonPressed button)
    {
        // Only the feedback button needs handling
        switch (button)
        {
            case UIDialog.ButtonPressed.BUTTON_0:
                OpenFeedbackEmail();
                break;
        }
    }

    public static void ShowRateAppDialog(RateMeSettings strings)
    {
        // The labels are passed in the order OK, No, Later, which OnRatePopUpClose reads as
        // BUTTON_0, BUTTON_1 and BUTTON_2. The labels are upper-cased before they are passed.
        Game.UI.Dialog.ShowDialog(strings.title, strings.message, OnRatePopUpClose, strings.buttonOk.ToUpper(), strings.buttonNo.ToUpper(), strings.buttonLater.ToUpper(), UIDialog.LocaliseFlags.ALL, false, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyFriendly));
    }

    /// <summary>
    /// When urlIfNotRegistered is non-empty, only that URL is opened and url is ignored. So the
    /// Follow methods open the http page, not the app scheme.
    /// </summary>
    public static void OpenUrl(string url, string urlIfNotRegistered = null)
    {
        // Record backup URL
        m_backupUrl = urlIfNotRegistered;

        // Jump right into the backup URL 
        if (!string.IsNullOrEmpty(urlIfNotRegistered))
        {
            UnityEngine.Application.OpenURL(urlIfNotRegistered);
        }
        else
        {
            // Just launch the URL we were given if there's no backup
            UnityEngine.Application.OpenURL(url);
        }
    }

    // Copies a rendered image into a 2D Texture.

    public static void RenderTexToTex(RenderTexture image, ref Texture2D tex)
    {
        // ReadPixels copies from whatever RenderTexture is active. The image is made active for
        // the read, and the previous target is restored afterwards so other rendering is not
        // affected. tex must be at least image.width by image.height, and a null image leaves tex
        // unchanged.
        if (image.NotNull())
        {
            RenderTexture old = RenderTexture.active;
            RenderTexture.active = image;
            tex.ReadPixels(new Rect(0, 0, image.width, image.height), 0, 0); // read pixels from screenshot into the image texture
            RenderTexture.active = old;
        }
    }

    public static void ShareScreenie(string text, Texture2D tex)
    {
        // Get the BYTE array from the screenshot
        byte[] array = tex.EncodeToPNG();

        // Share the image
        StuckPixel.SPAndroidShare.ShareByteArray(array, text, text);
    }



    // Point the app at a twitter profile page
    public static void FollowTwitter(string user)
    {
        OpenUrl(String.Format("twitter://user?screen_name={0}", user), String.Format("http://twitter.com/{0}", user));
    }

    // Point the app at a FB page
    public static void FollowFacebook(string user)
    {
        OpenUrl(String.Format("fb://profile/{0}", user), String.Format("http://facebook.com/{0}", user));
    }

    // Point the app at an IG page
    public static void FollowInstagram(string user)
    {
        OpenUrl(String.Format("instagram://user?username={0}", user), String.Format("http://instagram.com/{0}", user));
    }

    /// <summary>
    /// Parses SystemInfo.operatingSystem into three numbers, and any part that is missing or can't
    /// be parsed stays 0. "iOS 14.2" gives 14, 2, 0, and "iPhone OS 9.3.5" gives 9, 3, 5. A string
    /// with neither prefix gives 0, 0, 0.
    /// </summary>
    public static void iOSVersion(out int majorValue, out int mediumValue, out int minorValue)
    {
        majorValue = 0;
        mediumValue = 0;
        minorValue = 0;

        string operatingSystem = string.Empty;

        Debug.Log("Unity thinks iOS version is : " + SystemInfo.operatingSystem);

        if (SystemInfo.operatingSystem.Contains("iPhone"))
        {
            // The "iPhone" branch is checked first, so a string that contains both prefixes is
            // stripped as "iPhone OS ".
            operatingSystem = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
            Debug.Log("Old style OS string - I think I am OS : " + operatingSystem);
        }
        else if (SystemInfo.operatingSystem.Contains("iOS"))
        {
            operatingSystem = SystemInfo.operatingSystem.Replace("iOS ", string.Empty);
            Debug.Log("New style OS string - I think I am OS : " + operatingSystem);
        }

        if (operatingSystem.NotNullOrEmpty())
        {
            var versions = operatingSystem.Split('.');
            if (versions.Length > 0 && versions[0] != null)
            {
                int.TryParse(versions[0], out majorValue);
            }
            if (versions.Length > 1 && versions[1] != null)
            {
                int.TryParse(versions[1], out mediumValue);
            }
            if (versions.Length > 2 && versions[2] != null)
            {
                int.TryParse(versions[2], out minorValue);
            }
        }

        Debug.Log("After parsing string I think I am : " + majorValue + "." + mediumValue + "." + minorValue);
    }
    internal static bool IsTimeForRateUs()
    {
        // Both conditions must hold: the persistent session count must be strictly above the saved
        // NEXT_RATE_US_PROMPT, and there must be at least 3 contiguous sessions.
        return (int)Game.Stats.GetStatPersistent("sessions") > Game.Save.GetIntValue(GameSave.KeyInt.NEXT_RATE_US_PROMPT) && Game.Stats.GetStatPersistent("sessionsContiguous") >= 3;
    }

    /// <summary>
    /// Cancels only notification ids 1 to 5. A notification scheduled with any other id stays
    /// pending.
    /// </summary>
    public static void NotificationClearPending()
    {
        Prime31.EtceteraAndroid.cancelNotification(1);
        Prime31.EtceteraAndroid.cancelNotification(2);
        Prime31.EtceteraAndroid.cancelNotification(3);
        Prime31.EtceteraAndroid.cancelNotification(4);
        Prime31.EtceteraAndroid.cancelNotification(5);
    }

    public static void NotificationClearCurrent()
    {
    }

    public static void NotificationSet(int id, string bodyText, string actionText, string sound, string icon, int numBadges, DateTime fireDate, DateTime nowDate)
    {
        int seconds;

        // The delay is the whole number of seconds from nowDate to fireDate, truncated: 90.7
        // seconds gives 90. A fireDate earlier than nowDate gives a negative delay.
        TimeSpan span = fireDate - nowDate;
        seconds = (int)span.TotalSeconds;

        AndroidNotificationConfiguration notification = new AndroidNotificationConfiguration(seconds, actionText, bodyText, bodyText);
        notification.smallIcon = icon;
        notification.largeIcon = "";
        notification.color = 0;
        notification.sound = true;
        notification.soundUri = sound;
        // The caller's id is used both as the request code and as the id to cancel, so
        // NotificationClearPending can cancel notifications scheduled with ids 1 to 5.
        notification.requestCode = id;
        notification.cancelsNotificationId = id;
        int key = EtceteraAndroid.scheduleNotification(notification);
    }

    public static void LinkToStore()
    {
        // The same link is passed as both the URL and the fallback, so OpenUrl opens it directly.
        NativeUtils.OpenUrl("http://onelink.to/slingkong", "http://onelink.to/slingkong");
    }

    /// <summary>
    /// Turns each "^" into the platform newline, so "Hi^There" becomes two lines. Null and empty
    /// strings are returned unchanged.
    /// </summary>
    public static String ReplaceNewLineInString(String text)
    {
        if (text.NotNullOrEmpty() && text.Contains("^"))
        {
            text = text.Replace("^", System.Environment.NewLine);
        }
        return text;
    }

    internal static void OpenFeedbackEmail()
    {
        // The body is the localised text, then a run of <br> breaks, then the device and user data
        // from GetUserDataForFeedbackEmail, so that data sits well below the message text.
        EtceteraAndroid.showEmailComposer(
            "ratemefeedback@studio.example",
            StringTable.Localise("GAME/RATE_GAME_EMAIL_SUBJECT"),
            StringTable.Localise("GAME/RATE_GAME_EMAIL_BODY") + "<br><br><br><br><br><br><br><br><br><br><br>" + GetUserDataForFeedbackEmail(),
            true);
    }

    internal static string GetUserDataForFeedbackEmail()
    {
        // Builds <br>-separated key=value lines for the email body. The device and OS strings are
        // not escaped here, unlike in GetUserDataForSupport.
        string value = "sku=" + Game.Instance.SKU
            + "<br>lang=" + I2.Loc.LocalizationManager.CurrentLanguageCode
            + "<br>version=" + Game.Instance.Version
            + "<br>device=" + SystemInfo.deviceModel
            + "<br>os=" + SystemInfo.operatingSystem;

        if (Game.Backend.UserId.NotNullOrEmpty())
        {
            value += "<br>user=" + Game.Backend.UserId;
        }
        else
        {
            // A missing user id is written out as "user=null", so the line is always present.
            value += "<br>user=null";
        }

        return value;
    }

    internal static string GetUserDataForSupport()
    {
        // Builds a query string that starts with "?", so it must be appended to a URL that has no
        // query yet. Only the device and OS values are URL-escaped, and the user parameter is left
        // out when there is no id.
        string value = "?sku=" + Game.Instance.SKU
            + "&lang=" + I2.Loc.LocalizationManager.CurrentLanguageCode
            + "&version=" + Game.Instance.Version
            + "&device=" + UnityWebRequest.EscapeURL(SystemInfo.deviceModel)
            + "&os=" + UnityWebRequest.EscapeURL(SystemInfo.operatingSystem);

        if (Game.Backend.UserId.NotNullOrEmpty())
        {
            value += "&user=" + Game.Backend.UserId;
        }

        return value;
    }

    internal static void OpenSupportLink()
    {
        string link = "http://studio.example/support";

        link += GetUserDataForSupport();

        // The full link serves as both the URL and the fallback, so OpenUrl opens it as it is.
        NativeUtils.OpenUrl(link, link);
    }

    internal static void LinkToAppSettings()
    {

        // Opens this app's system details screen by building an APPLICATION_DETAILS_SETTINGS
        // intent for a "package:" Uri of the app's own package name. Any Java exception is logged
        // and swallowed. The using blocks release the Java references when they end.
        try
        {
            // Get Necessary object and data
            using (AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                string packageName = currentActivity.Call<string>("getPackageName");

                // Get Uri class object and setup encapsulate package name as such
                using (AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"))
                using (AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("fromParts", "package", packageName, null))
                // Setup and essentially replicate the line Intent intent = new Intent(Settings.ACTION_APPLICATION_DETAILS_SETTINGS, uri)
                using (AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", "android.settings.APPLICATION_DETAILS_SETTINGS", uriObject))
                {
                    intentObject.Call<AndroidJavaObject>("addCategory", "android.intent.category.DEFAULT");
                    // The value 0x10000000 is Android's FLAG_ACTIVITY_NEW_TASK.
                    intentObject.Call<AndroidJavaObject>("setFlags", 0x10000000);

                    // Start a new activity from the Intent object you created
                    currentActivity.Call("startActivity", intentObject);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Returns the language of Java's default Locale, such as "en" without a region. It returns an
    /// empty string if any of the Java calls throws.
    /// </summary>
    public static string GetAndroidDeviceLanguage()
    {
        try
        {
            AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale");
            AndroidJavaObject locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault");
            string language = locale.Call<string>("getLanguage");

            return language;
        }
        catch (Exception ex)
        {
            // Do nothing, just return string.Empty
        }

        return string.Empty;
    }
}

/// <summary>
/// Constants for local notifications: a push window from hour 8 inclusive to 21 exclusive, a
/// distinct ID from 1 to 5 per notification kind, and sound and icon names.
/// </summary>
public class NotificationDefines
{
    public const int MIN_PUSH_HOUR = 8; // inclusive
    public const int MAX_PUSH_HOUR = 21; // exclusive

    public const int NOTIFY_ID_LUCKY_SLING = 1;
    public const int NOTIFY_ID_PRIZES = 2;
    public const int NOTIFY_ID_LUCKY_SLING_WEEKLY = 3;
    public const int NOTIFY_ID_DAILY_CHALLENGE_ROLLOVER = 4;
    public const int NOTIFY_ID_LIVE_EVENTS = 5;

    public const string NOTIFY_SOUND_LUCKY_SLING = "notify_sling";
    public const string NOTIFY_SOUND_PRIZES = "notify_prizes";
    public const string NOTIFY_ICON = "notify_icon";
}

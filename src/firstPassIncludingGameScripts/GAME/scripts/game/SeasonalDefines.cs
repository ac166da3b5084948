using UnityEngine;

/// <summary>
/// Seasonal name values in design data rows/codes that occur on seasonal prizes and the seasonal themes.
/// This gives prize app mode support and theme color application on the results screen.
/// Rares use the same design.
/// </summary>
public class SeasonalDefines
{
	/// <summary>Used to inform the players that the event is almost over.</summary>
	public const string LIVE_EVENT_ENDS = "GAME/LIVE_EVENT_ENDS";

	/// <summary>
	/// Localization term names for the default live-event push title and body, in the same GAME/
	/// group.
	/// </summary>
	public const string LIVE_EVENT_PUSH_DEFAULT_TITLE = "GAME/LIVE_EVENT_PUSH_DEFAULT_TITLE";
	public const string LIVE_EVENT_PUSH_DEFAULT_BODY = "GAME/LIVE_EVENT_PUSH_DEFAULT_BODY";
}

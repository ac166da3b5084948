/// <summary>
/// The game's own rules on who sees static (interstitial) ads. How often they show is the ad manager's
/// interval, which BackendManager sets from the title data.
/// </summary>
public class AdsDefines
{
	/// <summary>New players see no static ads before they have played this many sessions.</summary>
	public const int MIN_SESSIONS_FOR_STATIC_ADS = 3;

	/// <summary>True while the player has never bought anything (no purchase tier recorded).</summary>
	public static bool IsNotASpender()
	{
		return Game.Stats.GetStatPersistent("highestPurchasedTier") <= 0f;
	}

	/// <summary>True once the player has played enough sessions to be shown static ads.</summary>
	public static bool ReadyToShowStaticAds()
	{
		return Game.Stats.GetStatPersistent("sessions") >= MIN_SESSIONS_FOR_STATIC_ADS;
	}
}

/*
 * Turns game moments into GameAnalytics progression, resource, design, business and error events,
 * using the fixed string keys below. Init should run first; it instantiates the analytics prefab
 * from Game if one is set. Modes are reported as Start followed by Complete or Fail progression
 * events. Coin and consumable flows are reported as Source or Sink resource events, sent only for
 * positive amounts. Many design event ids are built by appending a runtime value to a prefix
 * constant.
 */
using System;
using GameAnalyticsSDK;
using UnityEngine;

public static class TeltaVanAnalytics
{
	/// <summary>
	/// Mode keys are used as the first progression level. A mode's Start and Complete or Fail calls
	/// share one constant, so they land on the same progression.
	/// </summary>
	private const string NORMAL_MODE = "normalMode";
	private const string LIVE_EVENT = "liveEventMode";
	private const string LIVE_EVENT_GOT_MAIN_PRIZE = "liveEventGotMainPrize";
	private const string LIVE_EVENT_GOT_ALTERNATIVE_PRIZE = "liveEventGotAlternativePrize";
	private const string LIVE_EVENT_UPDATE_PROMPT_ACCEPTED = "liveEventUpdatePromptAccepted";
	private const string LIVE_EVENT_UPDATE_PROMPT_CANCELLED = "liveEventUpdatePromptCancelled";
	private const string PACHINKO_MACHINE = "pachinkoMachine";
	private const string DAILY_STAR_MODE = "dailyStarMode";
	private const string DAILY_STAR_MODE_TOTAL_STARS_COLLECTED = "dailyStarTotalStarsCollected";
	/// <summary>
	/// Prefixes joined with a runtime value to form a design id, for example "tutorial_" plus the
	/// step name.
	/// </summary>
	private const string TUTORIAL_STEP_PREFIX = "tutorial_";
	private const string COINS = "coins";
	private const string NORMAL_GAME_COINS = "gameCoins";
	private const string NORMAL_GAME_COINS_EARNED = "gameCoinsEarned";
	private const string COINS_OFFER = "offerCoins";
	private const string COINS_OFFER_EARNED = "offerCoinsEarned";
	private const string PACHINKO_COINS = "pachinkoCoins";
	private const string PACHINKO_SPIN_COST = "pachinkoSpinCost";
	private const string PACHINKO_COINS_WON = "pachinkoCoinsWon";
	private const string PACHINKO_PRIZE_WON = "pachinkoPrizeWon";
	private const string PACHINKO_PRIZE_NOT_WON = "pachinkoPrizeNotWon";
	private const string PACHINKO_PRIZE_TYPE = "pachinkoPrize_";
	private const string LUCKY_SLING_MODE = "luckySlingMode";
	private const string LUCKY_SLING_COINS = "luckySlingCoins";
	private const string LUCKY_SLING_COINS_WON = "luckySlingCoinsWon";
	private const string REWARDED_VIDEO = "rewardedVideo";
	private const string STATIC_INTERSTITIAL = "staticInterstitial";
	private const string BOOSTS = "boosts";
	private const string REVIVES = "revives";
	private const string CONSUMABLE = "consumable";
	private const string GAME_STORE = "gameStore";
	private const string IAP_COIN_PACK = "coinPack";
	private const string IAP_BUNDLE = "bundle";
	private const string IAP_THEME = "theme";
	private const string IAP_UNKNOWN = "unknown";
	private const string PUSH_NOTIFICATION_REQUESTED = "pushNotificationPermissionRequested";
	private const string PUSH_NOTIFICATION_GRANTED = "pushNotificationPermissionGranted";
	private const string PUSH_NOTIFICATION_DENIED = "pushNotificationPermissionDenied";
	private const string INTERNET_ENABLED = "internetEnabled";
	private const string INTERNET_DISABLED = "internetDisabled";
	private const string LANGUAGE_START_CODE = "lang_start_";
	private const string LANGUAGE_CHANGE_CODE = "lang_change_";
	private const string KONG_USED = "kong_used_";
	private const string IAP_ENTRY_POINT = "iapEntryPoint_";
	/// <summary>
	/// These public keys are not referenced inside this class.
	/// </summary>
	public const string PACHINKO_PLAY = "PACHINKO_PLAY";
	public const string RESULTS_COIN_REVIVE = "RESULTS_COIN_REVIVE";
	public const string CHALLENGE_COIN_REVIVE = "CHALLENGE_COIN_REVIVE";
	public const string NEWS_POST = "NEWS_POST";
	/// <summary>
	/// Stays null if Game.GameAnalyticsPrefab is null when Init runs.
	/// </summary>
	private static GameObject m_gameAnalyticsPrefab;

	public static void Init()
	{
		if (ExtensionsObject.NotNull<GameObject>(Game.GameAnalyticsPrefab))
		{
			m_gameAnalyticsPrefab = UnityEngine.Object.Instantiate<GameObject>(Game.GameAnalyticsPrefab);
		}
	}

	public static void StartNormalGame()
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, NORMAL_MODE);
	}

	public static void EndNormalGame(int distance, int coinsEarned)
	{
		// The distance travelled is sent as the progression score.
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, NORMAL_MODE, distance);
		// Zero or negative earnings send no resource event, so only positive coin income is
		// recorded as Source.
		if (coinsEarned > 0)
		{
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, COINS, coinsEarned, NORMAL_GAME_COINS, NORMAL_GAME_COINS_EARNED);
		}
	}

	public static void StartLuckySling()
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, LUCKY_SLING_MODE);
	}

	public static void EndLuckySling(int coinsWon)
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, LUCKY_SLING_MODE);
		if (coinsWon > 0)
		{
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, COINS, coinsWon, LUCKY_SLING_COINS, LUCKY_SLING_COINS_WON);
		}
	}

	public static void StartDailyStarMode()
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, DAILY_STAR_MODE);
	}

	public static void FinishDailyStarMode(bool beatWorldAverage)
	{
		// The flag becomes the score: 1 if the world average was beaten, otherwise 0.
		int score = 0;
		if (beatWorldAverage)
		{
			score = 1;
		}
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, DAILY_STAR_MODE, score);
	}

	public static void FailDailyStarMode()
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, DAILY_STAR_MODE);
	}

	public static void DailyStarModeStarCollected(int totalStarsCollected)
	{
		// Sends the running total of stars as the event value, not the increment.
		GameAnalytics.NewDesignEvent(DAILY_STAR_MODE_TOTAL_STARS_COLLECTED, (float)totalStarsCollected);
	}

	public static void LiveEventStart(string liveEventID)
	{
		// The live event id is the second progression level, so each live event is tracked apart
		// from the others.
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, LIVE_EVENT, liveEventID);
	}

	public static void LiveEventOutro(string liveEventID, bool gotPrize)
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, LIVE_EVENT, liveEventID);
	}

	public static void LiveEventAwardPrize(bool mainPrize)
	{
		if (mainPrize)
		{
			GameAnalytics.NewDesignEvent(LIVE_EVENT_GOT_MAIN_PRIZE);
		}
		else
		{
			GameAnalytics.NewDesignEvent(LIVE_EVENT_GOT_ALTERNATIVE_PRIZE);
		}
	}

	public static void LiveEventUpdatePromptShown(bool updateButtonPressed)
	{
		if (updateButtonPressed)
		{
			GameAnalytics.NewDesignEvent(LIVE_EVENT_UPDATE_PROMPT_ACCEPTED);
		}
		else
		{
			GameAnalytics.NewDesignEvent(LIVE_EVENT_UPDATE_PROMPT_CANCELLED);
		}
	}

	public static void ReportIAPPurchaseGooglePlay(string currencyCode, float amount, string itemID, string receipt, string signature)
	{
		// Truncating division by 10000. For example, 49900 gives 4 and 9999 gives 0.
		int cartType = (int)(amount / 10000f);
		// The item type comes from the offer lookup, and the store key is always GAME_STORE.
		GameAnalytics.NewBusinessEventGooglePlay(currencyCode, cartType, GetIAPPurchaseType(itemID), itemID, GAME_STORE, receipt, signature);
	}

	private static string GetIAPPurchaseType(string productID)
	{
		// Ids with no matching offer, and offers whose reward is not coins, bundle or theme, fall
		// through to "unknown".
		OfferManager.OfferBase offerBase = Game.Offers.FindOfferByProductId(productID);
		if (ExtensionsObject.NotNull<OfferManager.OfferBase>(offerBase))
		{
			switch (offerBase.Reward)
			{
			case OfferManager.OfferRewardType.GET_COINS:
				return IAP_COIN_PACK;
			case OfferManager.OfferRewardType.BUNDLE:
				return IAP_BUNDLE;
			case OfferManager.OfferRewardType.THEME_UNLOCK:
				return IAP_THEME;
			}
		}
		return IAP_UNKNOWN;
	}

	public static void RewardedVideoStart()
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, REWARDED_VIDEO);
	}

	public static void RewardedVideoComplete()
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, REWARDED_VIDEO);
	}

	public static void RewardedVideoFail()
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, REWARDED_VIDEO);
	}

	public static void StaticInterstitialStart()
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, STATIC_INTERSTITIAL);
	}

	public static void StaticInterstitialComplete()
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, STATIC_INTERSTITIAL);
	}

	public static void StaticInterstitialFail()
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, STATIC_INTERSTITIAL);
	}

	public static void AcceptedOffer(string offerID, bool accepted, int coinsGained)
	{
		// The design id is the offer id, an underscore and the bool's ToString, for example
		// "someOffer_True" or "someOffer_False".
		GameAnalytics.NewDesignEvent(offerID + "_" + accepted.ToString());
		if (coinsGained > 0)
		{
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, COINS, coinsGained, COINS_OFFER, COINS_OFFER_EARNED);
		}
	}

	public static void PachinkoStart(int pachinkoCost)
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, PACHINKO_MACHINE);
		if (pachinkoCost > 0)
		{
			// The spin cost is a Sink because the coins leave the player's balance.
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, COINS, pachinkoCost, PACHINKO_COINS, PACHINKO_SPIN_COST);
		}
	}

	public static void PachinkoComplete(int coinsWon, bool wonPrize, OfferManager.PachinkoPrizeType prizeType)
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, PACHINKO_MACHINE);
		if (coinsWon > 0)
		{
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, COINS, coinsWon, PACHINKO_COINS, PACHINKO_COINS_WON);
		}
		if (wonPrize)
		{
			GameAnalytics.NewDesignEvent(PACHINKO_PRIZE_WON);
			// Sent as a second event alongside PACHINKO_PRIZE_WON; the enum member name is
			// appended to "pachinkoPrize_".
			GameAnalytics.NewDesignEvent(PACHINKO_PRIZE_TYPE + prizeType.ToString());
		}
		else
		{
			GameAnalytics.NewDesignEvent(PACHINKO_PRIZE_NOT_WON);
		}
	}

	public static void ConsumableEarned(GameBonus consumableType, int amount)
	{
		if (amount > 0)
		{
			// The mapped string is used as both the currency and the item id. Types other than
			// HEAD_START and COIN_REVIVE map to an empty string.
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, GetConsumableTypeString(consumableType), amount, CONSUMABLE, GetConsumableTypeString(consumableType));
		}
	}

	public static void ConsumableUsed(GameBonus consumableType, int amount)
	{
		if (amount > 0)
		{
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, GetConsumableTypeString(consumableType), amount, CONSUMABLE, GetConsumableTypeString(consumableType));
		}
	}

	/// <summary>
	/// HEAD_START maps to "boosts" and COIN_REVIVE to "revives". Every other value returns an empty
	/// string.
	/// </summary>
	private static string GetConsumableTypeString(GameBonus consumableType)
	{
		switch (consumableType)
		{
		case GameBonus.HEAD_START:
			return BOOSTS;
		default:
			if (consumableType == GameBonus.COIN_REVIVE)
			{
				return REVIVES;
			}
			return string.Empty;
		}
	}

	public static void RegisterTutorialEvent(string tutorialEvent)
	{
		// If this check fails, a warning error event is sent instead of a design event.
		if (ExtensionsStringBuilder.NotNullOrEmpty(tutorialEvent))
		{
			GameAnalytics.NewDesignEvent(TUTORIAL_STEP_PREFIX + tutorialEvent);
		}
		else
		{
			GameAnalytics.NewErrorEvent(GAErrorSeverity.Warning, "Analytics - Tried to log a tutorial event that was empty");
		}
	}

	public static void PushNotificationPermissionRequested()
	{
		GameAnalytics.NewDesignEvent(PUSH_NOTIFICATION_REQUESTED);
	}

	public static void PushNotificationPermissionGranted()
	{
		GameAnalytics.NewDesignEvent(PUSH_NOTIFICATION_GRANTED);
	}

	public static void PushNotificationPermissionDenied()
	{
		GameAnalytics.NewDesignEvent(PUSH_NOTIFICATION_DENIED);
	}

	public static void PostInternetConnectionStatus()
	{
		// Reports the connection state at call time as one of two design ids.
		if (Game.IsOnline())
		{
			GameAnalytics.NewDesignEvent(INTERNET_ENABLED);
		}
		else
		{
			GameAnalytics.NewDesignEvent(INTERNET_DISABLED);
		}
	}

	public static void PostStartingLanguage()
	{
		// The current localization language code is appended to the prefix, giving one design id
		// per language.
		GameAnalytics.NewDesignEvent(LANGUAGE_START_CODE + I2.Loc.LocalizationManager.CurrentLanguageCode);
	}

	public static void PostChangedLanguage()
	{
		GameAnalytics.NewDesignEvent(LANGUAGE_CHANGE_CODE + I2.Loc.LocalizationManager.CurrentLanguageCode);
	}

	public static void PostKongUsed(string kongName)
	{
		// The name is appended as given, with no check for null or empty.
		GameAnalytics.NewDesignEvent(KONG_USED + kongName);
	}

	public static void TrackIAPEntryPoint(string entryPoint)
	{
		// The entry point is appended to "iapEntryPoint_" as given, with no check.
		GameAnalytics.NewDesignEvent(IAP_ENTRY_POINT + entryPoint);
	}
}

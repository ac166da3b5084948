// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): analytics events are recorded in memory
// (GameAnalytics.SentEvents), nothing is sent.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
	public enum GAProgressionStatus
	{
		Start,
		Complete,
		Fail
	}

	public enum GAResourceFlowType
	{
		Source,
		Sink
	}

	/// <summary>
	/// Only Warning here; the real enum also has Debug, Info, Error and Critical.
	/// </summary>
	public enum GAErrorSeverity
	{
		Warning
	}

	public static class GameAnalytics
	{
		/// Every event the game sent, as "kind:field:field...", in order.
		public static readonly List<string> SentEvents = new List<string>();

		public static void NewDesignEvent(string eventName)
		{
			Send("design", eventName);
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Send("design", eventName, eventValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
		{
			Send("progression", progressionStatus.ToString(), progression01);
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
		{
			Send("progression", progressionStatus.ToString(), progression01, score.ToString());
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
		{
			Send("progression", progressionStatus.ToString(), progression01, progression02);
		}

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Send("resource", flowType.ToString(), currency, amount.ToString(System.Globalization.CultureInfo.InvariantCulture), itemType, itemId);
		}

		/// <summary>
		/// Receipt and signature are not recorded here, unlike the real SDK, which sends them with
		/// the event.
		/// </summary>
		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			Send("business", currency, amount.ToString(), itemType, itemId, cartType);
		}

		public static void NewErrorEvent(GAErrorSeverity severity, string message)
		{
			Send("error", severity.ToString(), message);
		}

		private static void Send(params string[] fields)
		{
			SentEvents.Add(string.Join(":", fields));
		}
	}
}

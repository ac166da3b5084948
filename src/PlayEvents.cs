/*
 * Wraps Prime31 Play Game Services calls that increment an event or open the quest list. Each call
 * does nothing unless the player is signed in.
 */
using Prime31;

public class PlayEvents
{
	public const string DISTANCE_CLIMBED = "YOUR_DISTANCE_CLIMBED_EVENT_ID";
	public const string PACHINKO_PLAYS = "YOUR_PACHINKO_PLAYS_EVENT_ID";
	public const string LUCKY_SLINGS = "YOUR_LUCKY_SLINGS_EVENT_ID";

	/// <summary>
	/// Each call adds count to the event, which is 1 unless given.
	/// </summary>
	public static void SubmitEvent(string id, int count = 1)
	{
		if (PlayGameServices.isSignedIn())
		{
			PlayGameServices.incrementEvent(id, count);
		}
	}

	public static void ShowQuests()
	{
		if (PlayGameServices.isSignedIn())
		{
			PlayGameServices.showQuestList();
		}
	}
}

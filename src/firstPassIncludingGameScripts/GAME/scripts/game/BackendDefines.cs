using UnityEngine;


/// <summary>
/// Defines as to what various common values in the backend are named for comparison against results from the backend.
/// </summary>
public class BackendDefines
{
	/// <summary>The player statistics regular score key value.  Also used for challenges etc.</summary>
	public const string PLAYER_STAT_NORMAL_SCORE = "easy";
	/// <summary>The player statistics daily challenge score key value.</summary>
	public const string PLAYER_STAT_DAILY_SCORE = "dailyChallengeTime";

	/// <summary>
	/// Stat key name, compared as-is against names in backend results.
	/// </summary>
	public const string PLAYER_STAT_TOTAL_CHARACTERS = "kongs";

	/// <summary>The number of kong characters owned at the login event that we consider the player to be serious about the game.</summary>
	public const int NUM_KONGS_FOR_LOGIN = 4;

	/// <summary>
	/// Read by HatDefines.GetBitsItemCustomData and written by GetCustomDataFromBits. Holds the hat
	/// bit mask as a decimal string.
	/// </summary>
	public const string ITEM_CUSTOM_DATA_KEY_UNLOCK_BITS = "unlocks";
}

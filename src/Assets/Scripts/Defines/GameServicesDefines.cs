/// <summary>
/// The game's leaderboards, their ids on the game services and how each ranks its scores.
/// </summary>
public class GameServicesDefines
{
	/// <summary>
	/// The leaderboards, cast to and from int (GameServices keeps a recent score for each of the four).
	/// The daily challenge comes first: its boards are named per day, so a name not known here maps to it.
	/// </summary>
	public enum Leaderboards
	{
		DAILY_CHALLENGE = 0,
		DISTANCE = 1,
		TOTAL_CHARACTERS = 2,
		DAILY_STARS = 3
	}

	/// <summary>Leaderboard ids by Leaderboards value, the same on every provider (the PlayFab statistic names).</summary>
	private static readonly string[] s_platformIds = new string[] { BackendDefines.PLAYER_STAT_DAILY_SCORE, "distance", BackendDefines.PLAYER_STAT_TOTAL_CHARACTERS, "dailyStars" };

	/// <summary>The daily challenge's board is the current challenge's own (its score target) once one is known.</summary>
	public static string GetPlatformLeaderboardId(Leaderboards id, GameServices.GameServicesProvider provider)
	{
		if (id == Leaderboards.DAILY_CHALLENGE && Game.DailyChallengeManager != null && Game.DailyChallengeManager.CurrentLeaderboardId.NotNullOrEmpty())
		{
			return Game.DailyChallengeManager.CurrentLeaderboardId;
		}
		return s_platformIds[(int)id];
	}

	public static Leaderboards GetIdFromPlatformLeaderboard(string platformId, GameServices.GameServicesProvider provider)
	{
		int index = System.Array.IndexOf(s_platformIds, platformId);
		return index < 0 ? Leaderboards.DAILY_CHALLENGE : (Leaderboards)index;
	}

	/// <summary>The daily challenge ranks by time, the lowest first; every other board by the highest.</summary>
	public static ComparisonType GetLeaderboardComparison(Leaderboards id)
	{
		return id == Leaderboards.DAILY_CHALLENGE ? ComparisonType.LESS : ComparisonType.GREATER;
	}
}

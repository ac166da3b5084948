/// <summary>
/// Serves leaderboard rows from a JSON array in which each row holds the name at element 0 and the
/// score at element 1. SetLoadedData stores the array and lets the base class mark it loaded.
/// SetFailed clears it and sets FAILED, so the row count becomes 0 and the player index -1. A row's
/// rank is index+1, its name fills both name fields, and its score is cast to int. Without data, a
/// row named "error" is returned. The player's index is the first row whose name equals the parent
/// service's Username.
/// </summary>
public class ProtoNetLeaderboard : GameServices.LeaderboardInternal
{
	private JSONObjectProtostar m_lastScoresGot;

	public ProtoNetLeaderboard(GameServices parent)
		: base(parent)
	{
	}

	protected override GameServices.LeaderboardBase.GameServicesLeaderboardRow GetRowInternal(int index)
	{
		if (m_lastScoresGot != null && m_lastScoresGot.list != null && m_lastScoresGot.list.Count > 0)
		{
			index = ExtensionsInt.Clamp(index, 0, GetNumRowsInternal());
			JSONObjectProtostar jSONObjectProtostar = m_lastScoresGot.list[index];
			GameServices.LeaderboardBase.GameServicesLeaderboardRow result = new GameServices.LeaderboardBase.GameServicesLeaderboardRow(index + 1, jSONObjectProtostar[0].str, jSONObjectProtostar[0].str, (int)jSONObjectProtostar[1].n, null);
			return result;
		}
		return new GameServices.LeaderboardBase.GameServicesLeaderboardRow(index, "error", "error", 0L, null);
	}

	public void SetLoadedData(JSONObjectProtostar data, bool cached)
	{
		m_lastScoresGot = data;
		BaseSetLoaded(cached);
	}

	public void SetFailed()
	{
		m_lastScoresGot = null;
		SetLoadState(GameServices.LeaderboardBase.LoadResult.FAILED, false);
	}

	protected override int GetNumRowsInternal()
	{
		if (m_lastScoresGot != null && m_lastScoresGot.list != null)
		{
			return m_lastScoresGot.list.Count;
		}
		return 0;
	}

	protected override int GetPlayerIndexInternal()
	{
		if (m_lastScoresGot != null && m_lastScoresGot.list != null)
		{
			for (int i = 0; i < m_lastScoresGot.list.Count; i++)
			{
				if (m_lastScoresGot.list[i][0].str == m_parentService.Username)
				{
					return i;
				}
			}
		}
		return -1;
	}

	private enum LBRowIndicies
	{
		NAME = 0,
		SCORE = 1
	}
}

/*
 * Adapts a list of Google Play Games score entries to the base leaderboard rows. After a load,
 * SetLoadedData stores the list, finds the local player's position, and hands off to BaseSetLoaded
 * so the floating row and load state are set.
 */
using Prime31;
using System.Collections.Generic;

public class GameServicesGPGSLeaderboard : GameServices.LeaderboardInternal
{
	private const string STRING_ERROR = "Error";
	private const string STRING_LOADING = "";
	
	private List<GPGScore> m_scores;
    private int m_playerIndex = -1;
	
	public GameServicesGPGSLeaderboard(GameServices parent) : base(parent)
	{}

	/// <summary>
	/// A null list, an index past the end or a null entry gives a placeholder row with rank 0 and
	/// "Error" for id and name.
	/// </summary>
	protected override GameServicesLeaderboardRow GetRowInternal(int index)
	{
		if (m_scores != null)
		{
            GPGScore score;
			int indexLocal = index;
			if (indexLocal < m_scores.Count)
			{
				score = m_scores[indexLocal];
                if (score != null)
                    return new GameServicesLeaderboardRow((int)score.rank, score.playerId, score.displayName, score.value, null);
			}
        }
        return new GameServicesLeaderboardRow(0, STRING_ERROR, STRING_ERROR, 0, null);
    }

    protected override int GetNumRowsInternal()
    {
        if (m_scores != null)
        {
            return m_scores.Count;
        }
        return 0;
    }

    protected override int GetPlayerIndexInternal()
    {
        return m_playerIndex;
    }

	internal void SetLoadedData(List<GPGScore> scores, bool cached)
	{
		m_scores = scores;
        m_playerIndex = -1;

        // getting player index
        if(m_scores != null)
        {
            string playerId = m_parentService.PlayerId;
            // The loop does not stop at a match, so if the id appears more than once the last
            // position wins.
            for (int i = 0; i < m_scores.Count; i++)
            {
                if(m_scores[i].playerId == playerId)
                {
                    m_playerIndex = i;
                }
            }
        }

        BaseSetLoaded(cached);
    }
}

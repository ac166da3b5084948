using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// The model behind UIScoreboard: the player's own best distance (and the best before the last run, both kept in
/// the save), the new-best bonus, and the friends' distances from the primary game services, handed out lowest first.
/// </summary>
public class Scoreboard : MonoBehaviour
{
    private const string KEY_BEST_PREVIOUS = "BEST_SCORE_PREVIOUS";
    /// <summary>A new best earns a coin for each this much distance it adds to the previous best (at least one).</summary>
    private const int NEW_BEST_DISTANCE_PER_COIN = 10;

    public System.Action OnScoresUpdated = delegate { };

    private int m_myBest;
    private int m_myBestPrevious;
    private GameServices.LeaderboardBase m_leaderboard;
    private List<GameServices.LeaderboardBase.GameServicesLeaderboardRow> m_friendScores = new List<GameServices.LeaderboardBase.GameServicesLeaderboardRow>();
    private int m_nextScoreIndex;
    private string m_topFriendBeatenId;
    private string m_topFriendBeatenDisplay;
    private bool m_passedFriendSinceSubmit;

    public string TopFriendBeatenId { get { return m_topFriendBeatenId; } }
    public string TopFriendBeatenDisplay { get { return m_topFriendBeatenDisplay; } }

    public void Init()
    {
        m_myBest = Game.Save.GetIntValue(GameSave.KeyInt.BEST_SCORE);
        m_myBestPrevious = Game.Save.GetIntValue(KEY_BEST_PREVIOUS);

        Game.Instance.OnPrimaryGameServicesChange += CreateLeaderboard;
        CreateLeaderboard();
    }

    private void CreateLeaderboard()
    {
        if (m_leaderboard != null)
        {
            m_leaderboard.OnRefreshResult -= OnLeaderboardLoaded;
        }
        m_leaderboard = Game.GameServices.CreateLeaderboard();
        m_leaderboard.Init(GameServicesDefines.Leaderboards.DISTANCE, UserScope.FriendsOnly, TimeScope.AllTime);
        m_leaderboard.OnRefreshResult += OnLeaderboardLoaded;
        RefreshScores();
    }

    #region Own best

    public int GetMyBest()
    {
        return m_myBest;
    }

    public int GetMyBestPrevious()
    {
        return m_myBestPrevious;
    }

    /// <summary>The last run beat a best that was already set.</summary>
    public bool IsNewBest()
    {
        return m_myBestPrevious > 0 && m_myBest > m_myBestPrevious;
    }

    public int GetNewBestBonus()
    {
        if (!IsNewBest())
        {
            return 0;
        }
        return Mathf.Max(1, (m_myBest - m_myBestPrevious) / NEW_BEST_DISTANCE_PER_COIN);
    }

    /// <summary>A run's distance (from Scoring.Submit). A new run starts from the best so far; a run continued after
    /// a revive keeps the best it started from.</summary>
    public void SubmitScore(int distance, bool newRun)
    {
        if (newRun)
        {
            m_myBestPrevious = m_myBest;
            if (!m_passedFriendSinceSubmit)
            {
                m_topFriendBeatenId = null;
                m_topFriendBeatenDisplay = null;
            }
        }
        m_passedFriendSinceSubmit = false;

        if (distance > m_myBest)
        {
            m_myBest = distance;
        }
        SaveBest();
    }

    /// <summary>The server's best replaces the local one (account restore, or a better score made elsewhere).</summary>
    public void ServerUpdateBestScore(int score)
    {
        m_myBest = m_myBestPrevious = score;
        SaveBest();
        OnScoresUpdated();
    }

    private void SaveBest()
    {
        Game.Save.SetIntValue(GameSave.KeyInt.BEST_SCORE, m_myBest);
        Game.Save.SetIntValue(KEY_BEST_PREVIOUS, m_myBestPrevious);
    }

    #endregion

    #region Friends

    public void RefreshScores()
    {
        if (m_leaderboard != null)
        {
            m_leaderboard.RefreshScores();
        }
    }

    private void OnLeaderboardLoaded(GameServices.LeaderboardBase.LoadResult result)
    {
        if (result != GameServices.LeaderboardBase.LoadResult.LOADED
            && result != GameServices.LeaderboardBase.LoadResult.LOADED_CACHED
            && result != GameServices.LeaderboardBase.LoadResult.EMPTY)
        {
            return;
        }

        m_friendScores.Clear();
        string myId = Game.GameServices.PlayerId;
        for (int i = 0; i < m_leaderboard.GetNumRows(); i++)
        {
            var row = m_leaderboard.GetRow(i);
            if (row.Score > 0 && row.PlayerId != myId)
            {
                m_friendScores.Add(row);
            }
        }
        m_friendScores.Sort((a, b) => a.Score.CompareTo(b.Score));
        m_nextScoreIndex = 0;

        OnScoresUpdated();
    }

    /// <summary>Starts handing out the friends' scores again from the lowest.</summary>
    public void InitSession()
    {
        m_nextScoreIndex = 0;
    }

    /// <summary>The next friend's score, lowest first; false when there are no more.</summary>
    public bool GetNextScore(ref GameServices.LeaderboardBase.GameServicesLeaderboardRow row)
    {
        if (m_nextScoreIndex >= m_friendScores.Count)
        {
            return false;
        }
        row = m_friendScores[m_nextScoreIndex++];
        return true;
    }

    /// <summary>The run passed a friend's score above the player's best; friends are passed lowest first, so the
    /// last one passed is the top friend beaten.</summary>
    public void OnPassedFriend(string playerId, string displayName)
    {
        m_topFriendBeatenId = playerId;
        m_topFriendBeatenDisplay = displayName;
        m_passedFriendSinceSubmit = true;
    }

    #endregion
}

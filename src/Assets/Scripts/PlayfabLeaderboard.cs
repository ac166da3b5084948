/*
 * Leaderboard that keeps the last list of PlayFab entries and serves rows, row count and the
 * player's index from it. GameServicesPlayfab records the requested platform id here before a load
 * and sets results through SetLoadedData. A null list means no data: zero rows and a player index
 * of -1.
 */
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;

public class PlayfabLeaderboard : GameServices.LeaderboardInternal {
    public PlayfabLeaderboard(GameServices parent) : base(parent) {
    }

    private List<PlayerLeaderboardEntry> m_lastScoresGot;

    private string m_platformId;

    public string RequestedPlatformId {
        get { return m_platformId; }
    }
    public void SetRequestedPlatformLeaderboardId(string id) {
        m_platformId = id;
    }

    enum LBRowIndicies {
        NAME,
        SCORE
    }

    /// <summary>
    /// Indices outside the list are clamped, and the rank shown is index + 1, so index 0 is rank 1.
    /// With no data, an "error" row keeps the raw index.
    /// </summary>
    protected override GameServices.LeaderboardBase.GameServicesLeaderboardRow GetRowInternal(int index) {
        if (m_lastScoresGot != null && m_lastScoresGot.Count > 0) {
            index = index.Clamp(0, GetNumRowsInternal() - 1);

            PlayerLeaderboardEntry entry = m_lastScoresGot[index];
            GameServicesLeaderboardRow row = new GameServices.LeaderboardBase.GameServicesLeaderboardRow(index + 1, entry.PlayFabId, Game.Backend.GetPlayerNameByPlayFabId(entry.PlayFabId), entry.StatValue, Game.Backend.GetFriendPic(entry.PlayFabId));
            
            return row;
        }
        return new GameServices.LeaderboardBase.GameServicesLeaderboardRow(index, "error", "error", 0);
    }

    /// <summary>
    /// Passing null clears the rows.
    /// </summary>
    public void SetLoadedData(List<PlayerLeaderboardEntry> data, bool cached) {
        m_lastScoresGot = data;

        BaseSetLoaded(cached);
    }

    public void SetFailed() {
        m_lastScoresGot = null;
        SetLoadState(GameServices.LeaderboardBase.LoadResult.FAILED, false);
    }

    protected override int GetNumRowsInternal() {
        if (m_lastScoresGot != null) {
            return m_lastScoresGot.Count;
        }

        return 0;
    }

    /// <summary>
    /// Matches entries against the parent service's Username, which GameServicesPlayfab reads from
    /// Game.Backend.UserId.
    /// </summary>
    protected override int GetPlayerIndexInternal() {
        if (m_lastScoresGot != null) {
            for (int i = 0; i < m_lastScoresGot.Count; i++) {
                if (m_lastScoresGot[i].PlayFabId == m_parentService.Username) { return i; }
            }
        }

        return -1;
    }

    internal override void ClearScores() {
        base.ClearScores();
        m_lastScoresGot = null;
    }

}

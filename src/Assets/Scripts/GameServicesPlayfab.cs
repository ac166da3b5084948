/*
 * PlayFab version of GameServices that takes identity and connection state from Game.Backend
 * instead of running its own login. Scores are submitted through the PostScore cloud script, and a
 * reply marked updated is passed to ValidateRecentScore. Score loads call the friend or global
 * leaderboard API and send the board's enum number as custom data, which the callbacks parse back
 * to find the board. The requested platform id is stored on the PlayfabLeaderboard before each
 * load, so a reply for an id that has changed since is thrown away. SetUpRecentScores fills recent
 * scores from the player's statistics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;

public class GameServicesPlayfab : GameServices
{
    const string TIME_ALL_TIME = "alltime";
    const string TIME_24H = "day";
    const string TIME_WEEKLY = "week";
    const string TIME_5MIN = "5min";
    const string PASS = "pass";
    const string FAIL = "fail";
    const string DATAFIELD_VERSION = "version";
    const string DATAFIELD_PASSWORD = "password";
    const string DATAFIELD_CHALLENGEID = "challengeId";
    const string DATAFIELD_PLAYTIME = "playtime";
    const string DATAFIELD_SCORE = "score";
    const string DATAFIELD_SUCCESS = "success";
    const string DATAFIELD_NAME = "name";
    const string DATAFIELD_TIMESPAN = "timeSpan";

    private const string PLAYERNAME_DEFAULT = "unnamed";

    private string m_username = string.Empty;

    public GameServicesPlayfab()
    {
        m_provider = GameServicesProvider.PLAYFAB;
    }

    public override void Init()
    {
        base.Init();
    }

    public override void LogIn()
    {

    }

    public override void LogOut()
    {

    }

    /// <summary>
    /// Only gives a picture while the backend is connected; otherwise null.
    /// </summary>
    public override Texture2D GetCurrentPlayerAvatar() {
        if (IsLoggedIn()) {
            return Game.Backend.PlayerPic();
        }
        return null;
    }

    public override string Username
    {
        get { return Game.Backend.UserId; }
    }

    public override string PlayerDisplayName
    {
        get { return Game.Backend.PlayerDisplayName; }
    }
 
    public override string PlayerId {
        get { return Game.Backend.UserId; } 
    }

    /// <summary>
    /// Stores the name in memory and in the save under USERNAME.
    /// </summary>
    public void UISetUsername(string name)
    {
        m_username = name;
        Game.Save.SetStringValue(GameSave.KeyString.USERNAME, name);
    }

    public override bool IsLoggedIn()
    {
        return Game.Backend.IsConnected();
    }

    /// <summary>
    /// Overrides the base request interval with 60.
    /// </summary>
    protected override float GetMinRequestInterval() {
        return 60.0f;
    }

    /// <summary>
    /// Records the platform id being requested so OnRetrieveScores can spot a board whose id
    /// changed before the reply arrived; the cast assumes the board came from CreateLeaderboard.
    /// </summary>
    protected override void PlatformLoadScores(GameServices.LeaderboardBase leaderboard) 
    {
        String boardName = leaderboard.PlatformLeaderboardId;
        ((PlayfabLeaderboard)leaderboard).SetRequestedPlatformLeaderboardId(boardName);
        RetrieveScores(boardName, leaderboard.LeaderboardId, leaderboard.TimeSpan, leaderboard.CollectionType);
    }

    public override void UpdateService(bool inGame)
    {
        base.UpdateService(inGame);
    }

    public override GameServices.LeaderboardBase CreateLeaderboard() {
        return AllocateLeaderboard(new PlayfabLeaderboard(this));
    }

    /// <summary>
    /// Returns true as soon as the cloud script call is sent; a false return means the backend was
    /// not connected and nothing was sent.
    /// </summary>
    protected override bool SubmitScoreInternal(long score, String boardId, UInt64 playerData = 0)
    {
        if (Game.Backend.IsConnected()) {
            Debug.Log("SubmitScore " + score);

            // The submit parameters start from the backend's standard set, and the score, board
            // and playerData are filled in on top.
            ExecuteCloudScriptRequest req = new ExecuteCloudScriptRequest() { FunctionName = "PostScore", RevisionSelection = BackendManager.GetCloudRevisionOption() };
            BackendManager.ScoreSubmitCloudScriptParams paramsToSend = Game.Backend.GetCloudscriptFunctionParamsScoreSubmit();
            paramsToSend.score = score;
            paramsToSend.leaderboard = boardId;
            paramsToSend.playerData = playerData;
            req.FunctionParameter = paramsToSend;

            PlayFabClientAPI.ExecuteCloudScript(req, OnScoreSubmitSuccess, Game.Backend.OnApiCallError);

            return true;
        }
        return false;
        
    }
    public class PostScoreResult {

    };

    /// <summary>
    /// Acts only when score, "leaderboard" and "updated" can all be read from the reply and updated
    /// is true; the platform board id is mapped back to the game's enum before the recent score is
    /// checked.
    /// </summary>
    private void OnScoreSubmitSuccess(ExecuteCloudScriptResult result) {
        if (result.FunctionResult.NotNull()) {
            Debug.Log(result.FunctionResult.ToString() + " " + result.FunctionResult.GetType());
            JsonObject jsonResult = result.FunctionResult as JsonObject;
            int outScore;
            string outBoard;
            bool updated;

            if (jsonResult.NotNull() && jsonResult.TryGetValue(DATAFIELD_SCORE, out outScore) && jsonResult.TryGetValue("leaderboard", out outBoard) && jsonResult.TryGetValue("updated", out updated)) {
                if (updated) {
                    ValidateRecentScore(GameServicesDefines.GetIdFromPlatformLeaderboard(outBoard, m_provider), outScore);
                }
            }
            Debug.Log("OnScoreSubmitSuccess");
        }
    }
 
    /// <summary>
    /// Requests nothing unless the player is logged in and on Facebook. Both requests ask for up to
    /// 100 entries and pass the enum number as a string, for example "2", which comes back as
    /// CustomData.
    /// </summary>
    private void RetrieveScores(string customId, GameServicesDefines.Leaderboards id, TimeScope timeSpan, UserScope scope)
    {
        if (Game.Backend.IsLoggedInAndOnFacebook())
        {
            // ONLY get scores from our friends
            if (scope == UserScope.FriendsOnly) {
                GetFriendLeaderboardRequest req = new GetFriendLeaderboardRequest() { StatisticName = customId, MaxResultsCount = 100};
                PlayFabClientAPI.GetFriendLeaderboard(req, OnRetrieveScores, OnRetrieveScoresError, ((int)id).ToString());
            }
            else {
                GetLeaderboardRequest req = new GetLeaderboardRequest() { StatisticName = customId, MaxResultsCount = 100};
                
                PlayFabClientAPI.GetLeaderboard(req, OnRetrieveScores, OnRetrieveScoresError, ((int)id).ToString());
            }
            Debug.Log("Playfab: Retrieving " + customId.ToString());
        }   
    }

    void OnRetrieveScoresError(PlayFabError error) {
        Game.Backend.OnApiCallError(error);
        int boardIdRaw;
        // Only ids below 4 are accepted, the same range SetUpRecentScores walks. Example:
        // CustomData "2" marks every allocated PlayfabLeaderboard with id 2 as FAILED.
        if (Int32.TryParse(error.CustomData as string, out boardIdRaw) && boardIdRaw < 4) {
            GameServicesDefines.Leaderboards boardId = (GameServicesDefines.Leaderboards)boardIdRaw;
            for (int i = 0; i < m_allocatedLeaderboards.Count; i++) {
                PlayfabLeaderboard pfb = m_allocatedLeaderboards[i] as PlayfabLeaderboard;
                if (pfb.NotNull() && pfb.LeaderboardId == boardId) {
                    pfb.SetLoadState(LeaderboardBase.LoadResult.FAILED, false);
                }
            }
        }
    }

    void OnRetrieveScores(GetLeaderboardResult result) {
        Debug.Log("OnRetrieveScores Ok " + result.Leaderboard.Count + " Scores");
        int boardIdRaw;
        if (Int32.TryParse(result.CustomData as string, out boardIdRaw) && boardIdRaw < 4) {
            GameServicesDefines.Leaderboards boardId = (GameServicesDefines.Leaderboards)boardIdRaw;
            // For boards compared with LESS, the entry list is reversed in place before it is
            // stored.
            if (GameServicesDefines.GetLeaderboardComparison(boardId) == ComparisonType.LESS) {
                result.Leaderboard.Reverse();
            }

            PlayfabLeaderboard leaderboard = GetRequestingLeaderboard() as PlayfabLeaderboard;

            if (leaderboard != null) {
                // If the board's platform id differs from the one recorded when loading began, the
                // reply is discarded and the board is given null data instead.
                if (leaderboard.RequestedPlatformId != leaderboard.PlatformLeaderboardId) {
                    leaderboard.SetLoadedData(null, false);         // invalidate the leaderboard
                }
                else {
                    leaderboard.SetLoadedData(result.Leaderboard, false);
                }
            }
        }
        // Runs whether or not CustomData parsed, so the request cycle always closes.
        LoadScoresComplete();
    }



    /// <summary>
    /// Only logs; there is no native board UI here.
    /// </summary>
    public override void ShowNativeLeaderboardUI(String boardId) {
        Debug.Log("ShowNativeLeaderboardUI Not Implemented");
    }

    /// <summary>
    /// For boards 0 to 3, finds the statistic whose name matches the board's platform id and passes
    /// its value to ValidateRecentScore; when there is no matching statistic, it passes null. The
    /// third argument is true in both cases.
    /// </summary>
    internal void SetUpRecentScores(List<StatisticValue> userStatistics) {

        for (int i = 0; i < 4; i++) {
            GameServicesDefines.Leaderboards boardId = (GameServicesDefines.Leaderboards)i;

            string platformId = GetPlatformLeaderboardId(boardId);

            StatisticValue statVal = null;
            for (int j = 0; j < userStatistics.Count; j++) {
                if (userStatistics[j].StatisticName == platformId) {
                    statVal = userStatistics[j];
                    break;
                }
            }

            if (statVal.NotNull()) {
                ValidateRecentScore(boardId, statVal.Value, true);
            }
            else {
                ValidateRecentScore(boardId, null, true);
            }
        }
    }
}

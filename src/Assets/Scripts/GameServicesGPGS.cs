/*
 * Google Play Games version of GameServices, built on the Prime31 plugin. Init subscribes to the
 * score-load and submit events and, when the saved preference is ENABLED or the enum's default
 * value, schedules LogIn two seconds later. LogIn attaches the authentication handlers once and
 * calls authenticate. Success caches the local player info that Username and PlayerId read.
 * Failure parses the error text and, if the device has internet, reports the error, sets the
 * preference to DISABLED and detaches the handlers. Loaded or failed scores go to the leaderboard
 * from GetRequestingLeaderboard, and both paths end with LoadScoresComplete.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine.SocialPlatforms;
using UnityEngine;

public class GameServicesGPGS : GameServices {
    private const int SCORES_TO_LOAD = 25;

    /// <summary>
    /// Holds the last service error parsed from a failed sign-in; it is left unchanged when no
    /// error code is found.
    /// </summary>
    private ConnectionResultCode m_connectionResult;
    /// <summary>
    /// Keeps the authentication handlers from being subscribed twice; it is cleared when a failure
    /// detaches them, so the next LogIn adds them again.
    /// </summary>
    private bool m_addedAuthenticateHandlers;

    public GameServicesGPGS()
    {
        m_provider = GameServices.GameServicesProvider.GOOGLE_PLAY;
    }

    public override bool IsLoggedIn()
    {
        return Prime31.PlayGameServices.isSignedIn();
    }
    public override string Username
    {
        get
        {
            // Returns an empty string while signed out or before OnAuthenticated has cached the
            // player info.
            if (IsLoggedIn() && m_playerInfo != null)
            {
                return m_playerInfo.name;
            }
            return string.Empty;
        }
    }
    public override string PlayerDisplayName
    {
        get { return Username;  }
    }

    /// <summary>
    /// No avatar is offered for this provider; callers receive null.
    /// </summary>
    public override Texture2D GetCurrentPlayerAvatar() {
        return null;
    }

    public override string PlayerId
    {
        get
        {
            if (IsLoggedIn() && m_playerInfo != null) {
                return m_playerInfo.playerId;
            }

            return string.Empty;
        }
    }

    public override void Init()
    {
        base.Init();

        Prime31.GPGManager.loadScoresSucceededEvent += OnScoreListLoaded31;
        Prime31.GPGManager.loadScoresFailedEvent += OnLoadScoresFailed;
        Prime31.GPGManager.submitScoreSucceededEvent += OnSubmitScoreSucceededEvent;

        // Non-blocking call to try logging in automatically
        if (EnabledPreference == GameServices.GameServicesPreference.ENABLED || EnabledPreference == default(GameServices.GameServicesPreference))
        {
            // DelayedLogin wraps LogIn as a no-argument callback for LeanTween.
            LeanTween.delayedCall(2.0f, DelayedLogin);
        }
    }

    private void OnSubmitScoreSucceededEvent(string lbId, Dictionary<string, object> scoreRepore) {
        
    }

    /// <summary>
    /// Failure text is mapped to these members through Enum.Parse, which accepts either the member
    /// name or a digit string; a digit string with no matching member still parses, with no
    /// exception.
    /// </summary>
    public enum ConnectionResultCode {
        SUCCESS = 0,
        ///Google Play services is missing on this device.
        SERVICE_MISSING = 1,
        ///Google Play service is out of date.
        SERVICE_VERSION_UPDATE_REQUIRED = 2,
        ///Google Play Service is disabled on this device. Call startResolutionForResult() to display a user interface to enable the service.
        SERVICE_DISABLED = 3,
        ///The client attempted to connect to the service but the user is not signed in. Call startResolutionForResult() to resolve this issue. The user may be presented with account pickers depending on your configuration.
        SIGN_IN_REQUIRED = 4,
        ///The client attempted to connect to the service with an invalid account name specified.
        INVALID_ACCOUNT = 5,
        ///A connection error occurred. Call startResolutionForResult() to resolve this issue.
        RESOLUTION_REQUIRED = 6,
        ///A network error occurred. Retrying should resolve the problem.
        NETWORK_ERROR = 7,
        ///An internal error occurred. Retrying should resolve the problem.
        INTERNAL_ERROR = 8,
        SERVICE_INVALID = 9,
        ///The application is misconfigured. This error is not recoverable and will be treated as fatal.
        DEVELOPER_ERROR = 10,
        ///The application is not licensed to the user.
        LICENSE_CHECK_FAILED = 11,
        DATE_INVALID = 12,
        CANCELED = 13,
        TIMEOUT = 14,
        INTERRUPTED = 15,

        // added Drive connection result failure codes to the end of the class
        ///Companion app must be installed
        DRIVE_EXTERNAL_STORAGE_REQUIRED = 1500
    }

    /// <summary>
    /// Cached local player; set by OnAuthenticated and cleared on failure and LogOut.
    /// </summary>
    GPGPlayerInfo m_playerInfo;

    /// <summary>
    /// Turns a plugin failure message into a ConnectionResultCode. The tokens must match the key
    /// names exactly, so a key with a leading space is not recognised and its code stays SUCCESS.
    /// </summary>
    void OnAuthenticateFail(string result) {
        // Whenever the user becomes authenticated, their player info will become active.
        m_playerInfo = null;

        Debug.Log("GameServicesGPGS OnAuthenticateFail " + result);

        // parse result for possessed error code and translate error results into connection result codes.
        string[] tokens = result.Split(new char[] {'(', ')', ':', ','});
        // Both start at SUCCESS, so a missing key or an unparsable value leaves nothing to act on
        // below.
        ConnectionResultCode serviceError = ConnectionResultCode.SUCCESS;
        ConnectionResultCode activityResult = ConnectionResultCode.SUCCESS;

        for (int i=0; i < tokens.Length; ++i)
        {
            if (tokens[i].CompareTo("serviceErrorCode") == 0)
            {
                if (i+1 < tokens.Length)
                {
                    try
                    {
                        serviceError = (ConnectionResultCode)Enum.Parse(typeof(ConnectionResultCode), tokens[i + 1]);
                    }
                    catch
                    {}
                }
            }
            if (tokens[i].CompareTo("activityResultCode") == 0)
            {
                if (i + 1 < tokens.Length)
                {
                    try
                    {
                        activityResult = (ConnectionResultCode)Enum.Parse(typeof(ConnectionResultCode), tokens[i + 1]);
                    }
                    catch
                    {
                        // unable to parse string value for success code in result
                    }
                }
            }
        }

        // Only the service error decides the response; when it stays SUCCESS, the failure is only
        // logged.
        if (serviceError != ConnectionResultCode.SUCCESS)
        {
            m_connectionResult = serviceError;
            switch (serviceError)
            {
                case ConnectionResultCode.SERVICE_MISSING:
                    break;
                case ConnectionResultCode.SERVICE_VERSION_UPDATE_REQUIRED:
                    break;
                case ConnectionResultCode.SERVICE_DISABLED:
                    break;
                case ConnectionResultCode.SIGN_IN_REQUIRED:
                    break;
                case ConnectionResultCode.INVALID_ACCOUNT:
                    break;
                case ConnectionResultCode.RESOLUTION_REQUIRED:
                    break;
                case ConnectionResultCode.NETWORK_ERROR:
                    break;
                case ConnectionResultCode.INTERNAL_ERROR:
                    break;
                case ConnectionResultCode.SERVICE_INVALID:
                    break;
                case ConnectionResultCode.DEVELOPER_ERROR:
                    break;
                case ConnectionResultCode.LICENSE_CHECK_FAILED:
                    break;

                case ConnectionResultCode.DATE_INVALID:
                    break;

                case ConnectionResultCode.CANCELED:
                    break;

                case ConnectionResultCode.TIMEOUT:
                    break;

                case ConnectionResultCode.INTERRUPTED:
                    break;

                case ConnectionResultCode.DRIVE_EXTERNAL_STORAGE_REQUIRED:
                    break;
            }

            // When offline, the preference and handlers are left alone, so a later LogIn can try
            // again; only a failure with connectivity is treated as a lasting refusal.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                OnLoginError(serviceError.ToString());

                // disable permenantly without user intervention
                EnabledPreference = GameServices.GameServicesPreference.DISABLED;
                Prime31.GPGManager.authenticationSucceededEvent -= OnAuthenticated;
                Prime31.GPGManager.authenticationFailedEvent -= OnAuthenticateFail;
                m_addedAuthenticateHandlers = false;
            }
        }
    }

    /// <summary>
    /// Fills m_playerInfo so that Username and PlayerId start returning values.
    /// </summary>
    void OnAuthenticated(string result) {
        m_playerInfo = PlayGameServices.getLocalPlayerInfo();
    }


    /// <summary>
    /// Assumes the requesting board is a GameServicesGPGSLeaderboard, as CreateLeaderboard makes;
    /// any other LeaderboardInternal subtype would throw InvalidCastException on the cast.
    /// </summary>
    void OnScoreListLoaded31(List<GPGScore> scores) {
        GameServices.LeaderboardInternal board = GetRequestingLeaderboard();
        if (board != null) {
            GameServicesGPGSLeaderboard board2 = (GameServicesGPGSLeaderboard)board;
            board2.SetLoadedData(scores, false);
        }

        // Called even when no board is waiting, so the request cycle always closes after a reply.
        LoadScoresComplete();
    }

    void OnLoadScoresFailed(String lbId, String error) {
        Debug.Log("GameServicesGPGS OnLoadScoresFailed " + lbId + " " + error);
        GameServices.LeaderboardInternal board = GetRequestingLeaderboard();
        if (board != null) {
            board.SetLoadState(GameServices.LeaderboardBase.LoadResult.FAILED, false);
        }
        LoadScoresComplete();
    }

    void DelayedLogin()
    {
        LogIn();
    }

    /// <summary>
    /// Does nothing while already signed in. The result arrives later through OnAuthenticated or
    /// OnAuthenticateFail, not as a return value.
    /// </summary>
    public override void LogIn()
    {
        if (IsLoggedIn() == false)
        {
            if (m_addedAuthenticateHandlers == false)
            {
                m_addedAuthenticateHandlers = true;
                Prime31.GPGManager.authenticationSucceededEvent += OnAuthenticated;
                Prime31.GPGManager.authenticationFailedEvent += OnAuthenticateFail;
            }

            Prime31.PlayGameServices.authenticate();
        }
    }

    public override void LogOut()
    {
        m_playerInfo = null;
        Prime31.PlayGameServices.signOut();
    }

    public override GameServices.LeaderboardBase CreateLeaderboard()
    {
        return AllocateLeaderboard(new GameServicesGPGSLeaderboard(this));
    }

    /// <summary>
    /// Any TimeScope not listed falls back to AllTime and logs an error.
    /// </summary>
    public static Prime31.GPGLeaderboardTimeScope TranslateTimeSpan(TimeScope span) {
        switch (span) {
            default:
                Debug.LogError("GameServicesGPGS Unrecognised enum " + span);
                return GPGLeaderboardTimeScope.AllTime;
            case TimeScope.AllTime:
                return GPGLeaderboardTimeScope.AllTime;
            case TimeScope.Week:
                return GPGLeaderboardTimeScope.Week;
            case TimeScope.Today:
                return GPGLeaderboardTimeScope.Today;
        }
    }

    protected override void PlatformLoadScores(LeaderboardBase leaderboard) {
        String boardName = leaderboard.PlatformLeaderboardId;
        // Needs both a non-empty id and a signed-in player; otherwise it only logs an error and
        // makes no request.
        if (boardName.NotNullOrEmpty() && Prime31.PlayGameServices.isSignedIn()) {
            // FriendsOnly collection maps to the friends flag; every other UserScope loads the
            // public board.
            Prime31.PlayGameServices.loadScoresForLeaderboard(boardName, TranslateTimeSpan(leaderboard.TimeSpan), leaderboard.CollectionType == UserScope.FriendsOnly, true);
        }
        else {
            Debug.LogError("GameServicesGPGS PlatformLoadScores Trying to fetch null leaderboard id");
        }

    }

    protected override bool SubmitScoreInternal(long score, String boardId, ulong playerData = 0) {
        if (boardId.NotNullOrEmpty() && PlayGameServices.isSignedIn()) {
            // Returns true once the submit has been issued, not when it is confirmed.
            Prime31.PlayGameServices.submitScore(boardId, score, string.Empty);
            return true;
        }

        Debug.LogError("GameServicesGPGS SubmitScoreInternal Trying to submit to null leaderboard id");
        return false;
    }

    /// <summary>
    /// A null id opens the list of all leaderboards instead of a single board.
    /// </summary>
    public override void ShowNativeLeaderboardUI(String boardId) {
        if (boardId == null) {
            Prime31.PlayGameServices.showLeaderboards();
        }
        else {
            Prime31.PlayGameServices.showLeaderboard(boardId);
        }
    }

    public override void ShowNativeAchievementUI()
    {
        Prime31.PlayGameServices.showAchievements();
    }

    public override void ShowNativeLeaderboardUI()
    {
        Prime31.PlayGameServices.showLeaderboards();
    }

    protected override void ReportAchievement(string achievementId) {
        PlayGameServices.unlockAchievement(achievementId, true);
    }

    /// <summary>
    /// Always false, so callers never wait on this provider.
    /// </summary>
    public override bool IsBusy()
    {
        return false;
    }
}

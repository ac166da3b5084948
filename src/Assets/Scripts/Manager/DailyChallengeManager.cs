/*
 * Runs the daily challenge. It holds the current and next challenge parsed from server JSON, and
 * rolls over to the next one once the current end time has passed. Per-challenge state (lives,
 * best score, fail count, world-score result, prize flags) is kept both in fields and in the save.
 * Init must run before the rest, as it creates the star leaderboard, hooks backend and live-event
 * callbacks and reloads saved values. Server updates that arrive mid-run are held until
 * OnChallengeModeSettle. A lower encoded score counts as better, both for personal bests and
 * against the world average.
 */
using System;

using UnityEngine;
using UnityEngine.SocialPlatforms;

using Prime31;
using Facebook.Unity;

public class DailyChallengeManager
{
    /// <summary>
    /// These start as empty delegates, so they can be invoked without a null check even when nobody
    /// has subscribed.
    /// </summary>
    public System.Action OnChallengeUpdated = delegate { };
    public System.Action OnWorldScoreUpdated = delegate { };
    public System.Action OnChallengeError = delegate { };

    /// <summary>
    /// Moves from UNBEATEN to BEATEN_GOT_CROWN or BEATEN_GOT_COINS in SubmitScore, then to
    /// BEATEN_COMPLETE in OnDidBeatWorldBestFanfare. Only RolloverChallengeVars sets it back to
    /// UNBEATEN. It is not saved, unlike the DAILY_BEAT_WORLD_SCORE flag.
    /// </summary>
    BeatWorldScoreState m_beatWorldBestState;
    string m_multiDayPrizeWon;

    /// <summary>
    /// Kept in the range 0..3 by ChangeLives; Init replaces this starting value with whatever the
    /// save returns.
    /// </summary>
    int m_numberOfLives = 3;
    int m_failsOnThisChallenge;
    bool m_errorGettingChallenge;
    /// <summary>
    /// World average copied from the challenge stats by UpdateWorldScore; -1 when no stats are
    /// held.
    /// </summary>
    int m_temporaryWorldScore = -1;
	
	GameServices.LeaderboardBase	m_starLeaderboard;


    bool m_wasLastSubmittedScoreNewBest;
    bool m_needToAwardStar;
    bool m_needToAwardMultidayPrize;

	const string KEY_DAILY_CHALLENGE_CURRENT = "dailyChallengeCurrent";
    const string KEY_DAILY_CHALLENGE_NEXT = "dailyChallengeNext";
	
    /// <summary>
    /// Non-null only while a server update is waiting for the current run to settle.
    /// </summary>
    ServerUpdate m_incomingServerUpdate = null;
    DailyChallengeServerInfo m_serverInfo = new DailyChallengeServerInfo();

    bool m_hasSeenChallenge = false;
    /// <summary>
    /// -1 means no best yet for this challenge, which is what IsCompleted tests.
    /// </summary>
    long m_prevBest = -1;
    /// <summary>
    /// Stats for the current seed from ApplyChallengeStats; null until they arrive and again after
    /// each rollover.
    /// </summary>
    DailyChallengeStats m_currentChallengeInfo = null;

    #region PublicMethods

	
    public bool ErrorGettingChallenge
    {
        get
        {
            return m_errorGettingChallenge;
        }
    }

    public string LastMultiDayPrize
    {
        get
        {
            return m_multiDayPrizeWon;
        }
    }

    /// <summary>
    /// True once any score has been recorded as a best for this challenge, whether from
    /// SubmitScore, the leaderboard or the save.
    /// </summary>
    public bool IsCompleted()
    {
        return !(m_prevBest == -1);
    }

    public int NumberOfLives
    {
        get
        {
            return m_numberOfLives;
        }
    }

    /// <summary>
    /// Adds delta, clamps to 0..3 and saves. Example: 1 life with delta -1 gives 0, and 0 with -1
    /// stays 0. Any count plus 3 gives 3, which is how ResetLives refills.
    /// </summary>
    void ChangeLives(int delta)
    {
        m_numberOfLives += delta;
        m_numberOfLives = m_numberOfLives.Clamp(0, 3);

        Game.Save.SetIntValue(GameSave.KeyInt.DAILY_NUM_LIVES, m_numberOfLives);           
    }

    public bool IsModeEnabled()
    {
        return Game.Inventory.GetNumUnlockedNonPremium() >= DailyChallengeDefines.MIN_CHARACTERS_TO_UNLOCK;
    }

    /// <summary>
    /// This bar only needs two unlocked characters of any kind. IsModeEnabled needs five
    /// non-premium ones, and the notification and title-sound checks in this class require both.
    /// </summary>
    public bool IsModeAccessible() {
        return Game.Inventory.UnlockedCharacters.Count >= 2;
    }

    /// <summary>
    /// Passes the challenge to the challenge spawner, sets the scoreboard's approximate distance
    /// and sets the level colours from distance and theme index. The challenge theme is only set on
    /// the inventory while challenge mode is active.
    /// </summary>
    public void SetUpChallenge(DailyChallengeServerInfo.DailyChallengeInfo challengeInfo)
    {
		Game.Level.GetSpawnerChallenge().SetUpDailyChallenge(challengeInfo);
        Game.UI.Scoreboard.SetApproximateChallengeDistance(challengeInfo.distance);

        Game.Level.InitChallengeColors(challengeInfo.distance, challengeInfo.themeIndex);

        if (Game.State.DailyChallengeMode)
		{		
			Game.Inventory.SetTheme(DailyChallengeDefines.CHALLENGE_THEME);
		}        
    }

    #endregion //PublicMethods

    #region GetDailyChallenge
    
    public string CurrentChallengeName
    {        
        get { return m_serverInfo.Current == null ? string.Empty : m_serverInfo.Current.GetLocalisedName(); }
    }

    public string CurrentLeaderboardId
    {
        get
        {
            return m_serverInfo.Current == null ? string.Empty : m_serverInfo.Current.scoreTarget;
        }
    }

    public float CurrentChallengeHeight
    {
        // Falls back to a height of 20 when no challenge is loaded.
        get { return m_serverInfo.Current == null ? 20f : m_serverInfo.Current.distance; }
    }

    public int CurrentChallengeSeed
    {
        // With no challenge this is 0, so ApplyChallengeStats then only accepts stats whose seed
        // is also 0.
        get { return m_serverInfo.Current == null ? 0 : m_serverInfo.Current.seed; }
    }
    #endregion //GetDailyChallenge    

    #region Internal Methods

    internal void Init()
    {
        m_starLeaderboard = Game.GameServicesPlayfab.CreateLeaderboard();

		m_starLeaderboard.Init(GameServicesDefines.Leaderboards.DAILY_STARS, UserScope.FriendsOnly, TimeScope.AllTime);
		
        m_starLeaderboard.OnRefreshResult += OnStarLeaderboardLoaded;
		
        OnChallengeUpdated += Game.Level.SetupPassageEffects;
        Game.Backend.m_onFacebookLoginComplete += OnFacebookLogin;

        Game.LiveEvents.OnLiveEventUpdated += OnLiveEventUpdated;

        // A saved best of 0 means none, because RolloverChallengeVars writes 0 on reset. Mapping
        // it to -1 keeps IsCompleted false.
        m_prevBest = Game.Save.GetIntValue(GameSave.KeyInt.DAILY_BEST_SCORE);
        if (m_prevBest <= 0)
        {
            m_prevBest = -1;
        }

        m_hasSeenChallenge = Game.Save.GetIntValue(GameSave.KeyInt.DAILY_CHALLENGE_SEEN) > 0;

        m_currentChallengeInfo = null;

        m_numberOfLives = Game.Save.GetIntValue(GameSave.KeyInt.DAILY_NUM_LIVES);
    }

    /// <summary>
    /// With the free-revive modifier active, lives are refilled only for the update raised at
    /// startup; later updates leave them alone.
    /// </summary>
    void OnLiveEventUpdated(bool OnStartup)
    {
        if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.DAILY_CHALLENGE_FREE_REVIVE))
        {
            if (OnStartup)
            {
                ResetLives();
            }
        }
    }
	
	/// <summary>
	/// When the friends star leaderboard loads and contains the player's own row, that row's score
	/// replaces the saved total star count. A missing row, a row for another id or a score of -1
	/// changes nothing.
	/// </summary>
	void OnStarLeaderboardLoaded(GameServices.LeaderboardBase.LoadResult state)
	{
		UnityEngine.Debug.Log("Backend : Daily Star Leaderboard Loaded");
		
		if(state == GameServices.LeaderboardBase.LoadResult.LOADED)
		{
			int playerIndex = m_starLeaderboard.GetPlayerIndex();
			
			UnityEngine.Debug.Log("Backend : Daily Star Count is : " + playerIndex.ToString());
			
			if(playerIndex >= 0)
			{
				GameServices.LeaderboardBase.GameServicesLeaderboardRow row = m_starLeaderboard.GetRow(playerIndex);
				
				UnityEngine.Debug.Log("Backend : Daily Star My ID is : " + row.PlayerId);
				UnityEngine.Debug.Log("Backend : Daily Star Backend ID is : " + Game.Backend.UserId);
				UnityEngine.Debug.Log("Backend : Daily Star My Row Is : " + row.Score);

				if(row.PlayerId == Game.Backend.UserId && row.Score != -1)
				{
					Game.Save.SetIntValue(GameSave.KeyInt.DAILY_TOTAL_STARS, (int)row.Score);
				}			
			}
		}
	}

    /// <summary>
    /// A successful login refreshes the star leaderboard, whose OnRefreshResult event is handled by
    /// OnStarLeaderboardLoaded. An error marks the challenge fetch as failed, which also stops
    /// UpdateManager's fallback refetch.
    /// </summary>
    void OnFacebookLogin(BackendManager.FacebookLoginResult result)
    {
        if (result == BackendManager.FacebookLoginResult.SUCCESS)
        {
            m_starLeaderboard.RefreshScores();
        }
        else if (result == BackendManager.FacebookLoginResult.ERROR)
        {
            RegisterErrorGettingChallenge();
        }
    }

    /// <summary>
    /// Each attempt costs a life; ChallengeCompleted gives it back.
    /// </summary>
    internal void ChallengeAttempt()
    {
        ChangeLives(-1);
    }

    /// <summary>
    /// Refunds the attempt's life. Only a completion made while no best is recorded sets up the
    /// star and possibly the multiday prize, so this must run before SubmitScore records the first
    /// best.
    /// </summary>
    public void ChallengeCompleted()
    {
        ChangeLives(+1);
        if (!IsCompleted())
        {
            SetupChallengePrize();
        }
    }


    /// <summary>
    /// Days are read before FinalizeDailyPrize adds today's, hence the -1. Example: with 7 stars
    /// required and 6 days already counted, this completion is the 7th and also flags the multiday
    /// prize, recorded as "coins".
    /// </summary>
    void SetupChallengePrize()
    {
        m_needToAwardStar = true;
        if (GetDaysCompleted() >= Game.Offers.StarsRequiredForDailyPrize - 1)
        {
            m_needToAwardMultidayPrize = true;
            Debug.Log("Got multiday prize!");
            m_multiDayPrizeWon = "coins";

            // don't need to do anything about awarding it else where... 
            // because outside awarding code gets the m_multiDayPrizeWon string
        }
    }

    /// <summary>
    /// Adds one to both the cumulative days and the total stars, and reports the new total to
    /// analytics. If the backend is connected it also submits the total to the star leaderboard,
    /// and it then clears the star flag.
    /// </summary>
    public void FinalizeDailyPrize()
    {

        Game.Save.AdjustIntValue(GameSave.KeyInt.DAILY_CHALLENGE_CUMULATIVE_DAYS, 1);
        Game.Save.AdjustIntValue(GameSave.KeyInt.DAILY_TOTAL_STARS, 1);

        TeltaVanAnalytics.DailyStarModeStarCollected(GetTotalStars());

        if (Game.Backend.IsConnected())
        {
            GameServices.SubmitScoreCombined(GetTotalStars(), GameServicesDefines.Leaderboards.DAILY_STARS);
        }

        m_needToAwardStar = false;
    }

    public void FinalizeMultidayPrize()
    {
        // Restarts the multiday count from 0 once that prize has been given.
        Game.Save.SetIntValue(GameSave.KeyInt.DAILY_CHALLENGE_CUMULATIVE_DAYS, 0);
        m_needToAwardMultidayPrize = false;
    }

    /// <summary>
    /// Only valid after SubmitScore has set a beaten state; from any other state it logs an error
    /// and changes nothing.
    /// </summary>
    public void OnDidBeatWorldBestFanfare()
    {
        if (m_beatWorldBestState == BeatWorldScoreState.BEATEN_GOT_CROWN || m_beatWorldBestState == BeatWorldScoreState.BEATEN_GOT_COINS)
        {
            m_beatWorldBestState = BeatWorldScoreState.BEATEN_COMPLETE;
        }
        else
        {
            Debug.LogError("OnDidBeatWorldBestFanfare incorrect state");
        }
    }

    public int GetDaysCompleted()
    {
        return Game.Save.GetIntValue(GameSave.KeyInt.DAILY_CHALLENGE_CUMULATIVE_DAYS);
    }

    public int GetTotalStars()
    {
        return Game.Save.GetIntValue(GameSave.KeyInt.DAILY_TOTAL_STARS);
    }

    /// <summary>
    /// Whole days from DateTime's zero value (the start of year 1) to the backend's current UTC
    /// time, truncated by the int cast.
    /// </summary>
    int GetCurrentDay()
    {
        return (int)(Game.Backend.GetNow().ToUniversalTime() - new DateTime()).TotalDays;
    }

    public bool IsModeReady()
    {
        return (m_serverInfo.Current != null);
    }

    /// <summary>
    /// False with no challenge, or when the server's challenge version is higher than
    /// Game.Instance.DailyChallengeVersion.
    /// </summary>
    public bool IsValidVersion()
    {
        return m_serverInfo.Current != null && m_serverInfo.Current.version <= Game.Instance.DailyChallengeVersion;
    }

    /// <summary>
    /// Rolls over only when not mid-run, a current challenge exists and its end time has passed. If
    /// a next challenge exists but has also ended, both are dropped and title data is refetched;
    /// otherwise the next becomes current. With no next, RollOver leaves Current null, which stops
    /// further rollovers here until an update arrives. A refetch is then requested unless the last
    /// fetch failed.
    /// </summary>
    public void UpdateManager()
    {
        DateTime currentTime = Game.Backend.GetNow().ToUniversalTime();

        if (IsReadyToChangeChallenge() && m_serverInfo.Current != null && currentTime > m_serverInfo.RolloverTime)
        {
                // try swap
            if (m_serverInfo.HasNextChallenge())
            {
                if (GetTimeTillEndTimeInMillis(m_serverInfo.Next.endTime).TotalSeconds < 0)
                {
                    m_serverInfo.ClearChallenges();
                    Game.Backend.TriggerTitleDataRefresh();
                }
                else
                {
                    ChallengeRollover();
                }
            }
            else // backup wait for server tick
            {
                m_serverInfo.RollOver();

                if (!m_errorGettingChallenge)
                {
                    Game.Backend.TriggerTitleDataRefresh();
                }
            }
        }
    }

    public TimeSpan GetTimeTillRollover()
    {
        DateTime currentTime = Game.Backend.GetNow().ToUniversalTime();
        // Negative once the rollover time has passed; SubmitScore uses this to refuse scores that
        // arrive too late.
        return m_serverInfo.RolloverTime - currentTime;
    }


	private void ChallengeRollover()
	{
		m_serverInfo.RollOver();
		
		RolloverChallengeVars();
		
		SetUpNewChallenge();

        // Random.Range with int arguments excludes the maximum, so the refetch comes 8 to 23 hours
        // later, in seconds. For example, a roll of 10 gives 36000.
        float delay = (60 * 60 * UnityEngine.Random.Range(8, 24));
        LeanTween.delayedCall(delay, OnPostRolloverFetch);
    }

    void OnPostRolloverFetch()
    {
        Game.Backend.TriggerTitleDataRefresh();
    }
	
	
    /// <summary>
    /// Resets everything tied to one challenge, in memory and in the save. It records the new seed
    /// as DAILY_LAST_SEED, so a later server update with the same seed does not reset again.
    /// Current must be non-null here.
    /// </summary>
    void RolloverChallengeVars()
    {
        m_currentChallengeInfo = null;

        ResetLives();
        m_failsOnThisChallenge = 0;
        m_hasSeenChallenge = false;
        Game.Save.SetIntValue(GameSave.KeyInt.DAILY_CHALLENGE_SEEN, 0);
        m_prevBest = -1;
        Game.Save.SetIntValue(GameSave.KeyInt.DAILY_BEST_SCORE, 0);
        ClearBeatWorldScore();
        // Runs after the stats were nulled above, so the world score becomes -1 until new stats
        // arrive.
        UpdateWorldScore();
        m_beatWorldBestState = BeatWorldScoreState.UNBEATEN;

        Game.Save.SetIntValue(GameSave.KeyInt.DAILY_LAST_SEED, m_serverInfo.Current.seed);

        Game.Offers.InitWorldAvgReward(true);

        Game.Backend.FacebookClearChallenges();
    }

    private static void ClearBeatWorldScore()
    {
        Game.Save.SetIntValue(GameSave.KeyInt.DAILY_BEAT_WORLD_SCORE, 0);
    }

    /// <summary>
    /// Challenge Mode Notification 
    /// </summary>
    public void SetNotificationChallengeRollover()
    {
        // Schedules the rollover notification at local now plus the time left, then lets
        // NativeUtils move it to an acceptable hour. Nothing is scheduled unless the mode is both
        // accessible and enabled.
        if (!m_serverInfo.IsNull() && IsModeAccessible() && IsModeEnabled())
        {
            DateTime local = DateTime.Now;
            TimeSpan time = Game.DailyChallengeManager.GetTimeTillRollover();

            local = local.Add(time);
            local = NativeUtils.AdjustPushToReasonableTime(local);
            NativeUtils.NotificationSet(NotificationDefines.NOTIFY_ID_DAILY_CHALLENGE_ROLLOVER,
                                        StringTable.Localise(TermDefines.CHALLENGE_PUSH_BODY),
                                        StringTable.Localise(TermDefines.CHALLENGE_PUSH_TITLE),
                                        NotificationDefines.NOTIFY_SOUND_PRIZES,
                                        NotificationDefines.NOTIFY_ICON, 1, local, DateTime.Now);
        }
    }


    /// <summary>
    /// Applies Current to the level, clears the last challenge's results and fires
    /// OnChallengeUpdated, which Init wired to the level's passage effects. Stats are fetched only
    /// if none are held. On the title screen the rollover sound plays only when the mode is open
    /// and not yet completed; anywhere else it always plays.
    /// </summary>
    void SetUpNewChallenge()
    {
        SetUpChallenge(m_serverInfo.Current);
        m_multiDayPrizeWon = null;
        m_wasLastSubmittedScoreNewBest = false;

        Game.GameServicesPlayfab.ClearRecentScores();

        OnChallengeUpdated();

        if (m_currentChallengeInfo.IsNull())
        {
            Game.Backend.FetchChallengeStats();
        }

        if (Game.UI.Title.gameObject.activeSelf)
        {
            if (Game.DailyChallengeManager.IsModeAccessible() && Game.DailyChallengeManager.IsModeEnabled() && !Game.DailyChallengeManager.IsCompleted())
            {
                Sound.Play(SoundDefines.CHALLENGE_ROLLOVER_TITLE);
            }
        }
        else
        {
            Sound.Play(SoundDefines.CHALLENGE_ROLLOVER);
        }
    }

    public bool WasLastSubmittedScoreNewBest
    {
        get { return m_wasLastSubmittedScoreNewBest; }
    }

    public bool NeedToAwardStar
    {
        get { return m_needToAwardStar; }
    }

    public bool NeedToAwardMultidayPrize
    {
        get { return m_needToAwardMultidayPrize; }
    }

    public bool NeedToAwardBeatWorldBest
    {
        get { return (m_beatWorldBestState == BeatWorldScoreState.BEATEN_GOT_CROWN || m_beatWorldBestState == BeatWorldScoreState.BEATEN_GOT_COINS); }
    }

    public bool NeedToAwardWorldBestCrown
    {
        get { return (m_beatWorldBestState == BeatWorldScoreState.BEATEN_GOT_CROWN); }
    }

    #region SetUpNewChallenge

    public void OnFail()
    {
        m_failsOnThisChallenge++;
    }

    /// <summary>
    /// Does nothing without a challenge or once its rollover time has passed. The score is sent
    /// with the fail count, which then restarts at 0. With no world score (0 or less), the target
    /// is taken as the decoded score + 1, so decoded 40 against 41 counts as a beat. The saved flag
    /// limits the world-beat reward to once per challenge: a crown if the last-used character lacks
    /// one, coins otherwise. A new best always replaces m_prevBest, but
    /// WasLastSubmittedScoreNewBest is only set when an earlier best existed.
    /// </summary>
    public void SubmitScore(long encodedScore, CharacterTemplate character)
    {
        if (m_serverInfo.Current != null)
        {
            if (GetTimeTillRollover().TotalSeconds > 0) // don't submit if we're past the end of the current session, since we might have erroneous curret/next confusion
            {
                string scoreboardName = m_serverInfo.Current.scoreTarget;
                Game.GameServicesPlayfab.SubmitScore(encodedScore, GameServicesDefines.Leaderboards.DAILY_CHALLENGE, scoreboardName, (ulong)m_failsOnThisChallenge);
                m_failsOnThisChallenge = 0;

                int encodedWorldScore = GetCurrentWorldScore();

                if (encodedWorldScore <= 0)
                {
                    // in cases where world best is not N/A, just assume it works
                    encodedWorldScore = CharacterDefines.DecodeScore(encodedScore) + 1;
                }

                if (!HasBeatenWorldScore && (CharacterDefines.DecodeScore(encodedScore) < encodedWorldScore))
                {
                    if (!Game.Inventory.HasLastUsedCharacterGotHat(HatDefines.HatId.CROWN))
                    {
                        Game.Inventory.AwardCrownOnCharacter(character);
                        m_beatWorldBestState = BeatWorldScoreState.BEATEN_GOT_CROWN;
                    }
                    else
                    {
                        m_beatWorldBestState = BeatWorldScoreState.BEATEN_GOT_COINS;
                    }
                    SetBeatWorldScore();
                }

                if (m_prevBest == -1 || encodedScore < m_prevBest)
                {
                    if (m_prevBest != -1)
                    {
                        m_wasLastSubmittedScoreNewBest = true;
                    }
                    SetNewBest(encodedScore, false);
                }
            }
        }
    }

    private static void SetBeatWorldScore()
    {
        Game.Save.SetIntValue(GameSave.KeyInt.DAILY_BEAT_WORLD_SCORE, 1);
    }

    void OnAdComplete()
    {
        ResetLives();
    }

    #endregion SetUpNewChallenge

    #region Leaderboard

    /// <summary>
    /// The saved copy is an int, so an encoded score only survives a restart unchanged if it fits
    /// in int range.
    /// </summary>
    void SetNewBest(long score, bool fromServer)
    {
        m_prevBest = score;
        Game.Save.SetIntValue(GameSave.KeyInt.DAILY_BEST_SCORE, (int)score);
    }

    #endregion Leaderboard
	
    #endregion //InternalMethods

    /// <summary>
    /// ChangeLives(3) lands on 3 whatever the current count, then the challenge title UI's
    /// ResetLives is called.
    /// </summary>
    internal void ResetLives() {
        ChangeLives(3);    
        Game.UI.ChallengeTitle.ResetLives();    
    }

    /// <summary>
    /// Challenge changes may happen outside challenge mode, or inside it only while the state
    /// reports IsReady.
    /// </summary>
    bool IsReadyToChangeChallenge() {
        return !Game.State.DailyChallengeMode || Game.State.IsReady;
    }

    public void RegisterErrorGettingChallenge()
    {
        m_errorGettingChallenge = true;
        OnChallengeError.Invoke();
    }

    /// <summary>
    /// Returns the span from the backend's current UTC time to an end time given in JavaScript
    /// epoch milliseconds; it is negative once that time has passed.
    /// </summary>
    TimeSpan GetTimeTillEndTimeInMillis(long endTime)
    {
        DateTime endDateTime = Utils.GetDateTimeFromJSMillis(endTime);
        DateTime currentTime = Game.Backend.GetNow().ToUniversalTime();
        TimeSpan timeTillEnd = endDateTime - currentTime;

        return timeTillEnd;
    }

    /// <summary>
    /// Clears the error flag first, even when the update is deferred, and mid-run only the latest
    /// deferred update is kept. A next challenge that has already ended counts as a fetch error and
    /// drops both challenges. On a changed current seed, per-challenge state is reset only if the
    /// seed differs from the saved last seed. That way, re-reading the same challenge after a
    /// restart keeps its lives and best.
    /// </summary>
    internal void ApplyDailyChallengeServerUpdate(string currentChallenge, string nextChallenge)
    {
        m_errorGettingChallenge = false;

        // delay if in challenge
        if (!IsReadyToChangeChallenge())
        {
            m_incomingServerUpdate = new ServerUpdate();
            m_incomingServerUpdate.challengeCurrent = currentChallenge;
            m_incomingServerUpdate.challengeNext = nextChallenge;
            return;
        }

        bool changed = m_serverInfo.Update(currentChallenge, nextChallenge);

        if (m_serverInfo.Next != null)
        {
            if (GetTimeTillEndTimeInMillis(m_serverInfo.Next.endTime).TotalSeconds < 0)
            {
                this.RegisterErrorGettingChallenge();
                m_serverInfo.ClearChallenges();
                return;
            }
        }

        if (changed)
        {
            int lastSeed = Game.Save.GetIntValue(GameSave.KeyInt.DAILY_LAST_SEED);
            if (m_serverInfo.Current.seed != lastSeed)
            {
                RolloverChallengeVars();
            }
            SetUpNewChallenge();
        }
    }

    public void OnChallengeModeSettle()
    {
        // Replays any held server update and then drops it, and clears the new-best flag.
        // IsReadyToChangeChallenge needs to be true by the time this is called.
        if (m_incomingServerUpdate != null)
        {

            ApplyDailyChallengeServerUpdate(
                m_incomingServerUpdate.challengeCurrent,
                m_incomingServerUpdate.challengeNext);

            m_incomingServerUpdate = null;
        }
        m_wasLastSubmittedScoreNewBest = false;
    }

    public void UpdateWorldScore()
    {
        if (!m_currentChallengeInfo.IsNull())
        {
            m_temporaryWorldScore = m_currentChallengeInfo.avg;
        }
        else
        {
            m_temporaryWorldScore = -1;
        }
    }

    public int GetCurrentWorldScore()
    {
        return m_temporaryWorldScore;
    }

    internal long GetBestScore()
    {
        return m_prevBest;
    }

    
    internal DailyChallengeStats GetCurrentChallengeStats()
    {
        return m_currentChallengeInfo;
    }

    /// <summary>
    /// Read from the save, so a world-beat reward is not granted twice for one challenge across
    /// restarts; rollover resets it.
    /// </summary>
    public bool HasBeatenWorldScore
    {
        get
        {
            return Game.Save.GetIntValue(GameSave.KeyInt.DAILY_BEAT_WORLD_SCORE) > 0;
        }
    }

    public bool HasSeenChallenge()
    {
        return m_hasSeenChallenge;
    }

    internal void NotifyHasSeenChallenge()
    {
        m_hasSeenChallenge = true;
        Game.Save.SetIntValue(GameSave.KeyInt.DAILY_CHALLENGE_SEEN, 1);
    }

    /// <summary>
    /// Accepts stats whose seed is 0 or matches the current seed. Any other seed, a null parse or
    /// an exception leaves the held stats unchanged. OnWorldScoreUpdated fires, but
    /// UpdateWorldScore is not called here, so GetCurrentWorldScore keeps its old value until it
    /// is.
    /// </summary>
    internal void ApplyChallengeStats(string challengeStatsUpdate)
    {
        try
        {
            var json = JsonUtility.FromJson<DailyChallengeStats>(challengeStatsUpdate);
            if (json != null)
            {
                if (json.challengeSeed == 0 || json.challengeSeed == CurrentChallengeSeed)
                {
                    m_currentChallengeInfo = json;

                    if (m_currentChallengeInfo.NotNull())
                    {
                        OnWorldScoreUpdated();
                    }
                }
            }
        }
        catch { }

    }

    
    /// <summary>
    /// Returns the friend's star count, or -1 if the star leaderboard is not loaded or the returned
    /// row belongs to someone else.
    /// </summary>
    internal int GetFriendStars(string friendId)
    {
    	if(m_starLeaderboard.Loadstate == GameServices.LeaderboardBase.LoadResult.LOADED)
    	{
			GameServices.LeaderboardBase.GameServicesLeaderboardRow row = m_starLeaderboard.GetRowByPlayerId(friendId);

			if(row.PlayerId == friendId)
			{
				return (int)row.Score;
			}
    	}

    	return -1;
    }

    /// <summary>
    /// Only a leaderboard whose id matches the current challenge's score target can lower the best;
    /// an equal or higher score there is ignored.
    /// </summary>
    internal void UpdateBestScoreFromLeaderboard(GameServices.LeaderboardBase lb)
    {
        if (lb.PlatformLeaderboardId == CurrentLeaderboardId)
        {
            int playerLeaderboardIndex = lb.GetPlayerIndex();
            if (playerLeaderboardIndex >= 0)
            {
                GameServices.LeaderboardBase.GameServicesLeaderboardRow row = lb.GetRow(playerLeaderboardIndex);
                long encodedScore = row.Score;

                if (m_prevBest == -1 || encodedScore < m_prevBest)
                {

                    SetNewBest(encodedScore, true);
                }
            }
        }
    }

    internal void ClearError()
    {
        m_errorGettingChallenge = false;
    }

    #region StructsEnums

    /// <summary>
    /// Holds the current and next challenge, plus a rollover time derived from the current one's
    /// end time.
    /// </summary>
    public class DailyChallengeServerInfo
    {
        public class DailyChallengeInfo
        {	
            public int seed;
            public int distance = 100;
            public string name;
            public string scoreTarget;
            /// <summary>
            /// JavaScript-style epoch milliseconds, converted with Utils.GetDateTimeFromJSMillis.
            /// </summary>
            public long endTime;
            public int themeIndex;
            public int version;			
			public int pointsStart = 10;
			public int pointsChunk = 10;
            public string[] cats;
            public string[] nameLocal;
                 
            public string GetLocalisedName()
            {
                return BackendManager.LocaliseFromArray(nameLocal);
            }
        }
        
        DailyChallengeInfo m_current;
        DailyChallengeInfo m_next;
        DateTime m_rolloverTime;

        public DailyChallengeInfo Current
        {
            get { return m_current; }  
        }

        public DailyChallengeInfo Next
        {
            get { return m_next; }
        }

        /// <summary>
        /// With no current challenge this returns local now plus one day rather than the stored
        /// time.
        /// </summary>
        public DateTime RolloverTime
        {
            get
            {
                if (m_current != null)
                {
                    return m_rolloverTime;
                }
                else
                {
                    return DateTime.Now.AddDays(1.0);  // give it some time if we have garbage information
                }
            }
        }

        /// <summary>
        /// Returns true on the first successful parse or when the current seed differs. Next is
        /// replaced before the check, so a bad current with a parsable next still changes Next.
        /// Current and the rollover time change only when both parse.
        /// </summary>
        public bool Update(string current, string next)
        {
            Debug.Log("Got Daily Challenge: \n" + current);

            //if first time or if tomorrows challenge is the last thing we saw
            bool isNew = false;

            var currentJson = JsonUtility.FromJson<DailyChallengeInfo>(current);
            m_next = JsonUtility.FromJson<DailyChallengeInfo>(next);
            if (currentJson != null && m_next != null)
            {
                isNew = m_current == null || currentJson.seed != m_current.seed;
                m_current = currentJson;
                SetRolloverTime();
            }
            else
            {
                Debug.LogError("Bad Daily challenge Update");
            }
            return isNew;
        }

        void SetRolloverTime()
        {
            m_rolloverTime = Utils.GetDateTimeFromJSMillis(m_current.endTime);
            Debug.Log("SetRolloverTime " + m_rolloverTime.ToString());
        }

        /// <summary>
        /// Promotes Next to Current; if there was no Next, Current becomes null and the rollover
        /// time keeps its old value.
        /// </summary>
        internal void RollOver()
        {
            m_current = m_next;
            m_next = null;

            if (m_current != null)
            {
                SetRolloverTime();
            }
        }

        internal bool HasNextChallenge()
        {
            return m_next != null;
        }

        internal void ClearChallenges()
        {
            m_current = m_next = null;
        }
    }


    public class ServerUpdate
    {
        public string challengeCurrent;
        public string challengeNext;
    }

    public class DailyChallengeStats
    {
        public int challengeSeed;
        public int entries;
        /// <summary>
        /// avg becomes the world score in SubmitScore; at its default of -1, or any value of 0 or
        /// less, any submitted score counts as beating it.
        /// </summary>
        public int avg = -1;
        public int top = -1;
        public float difficulty = 0.5f;
    }

    public enum BeatWorldScoreState
    {
        UNBEATEN,
        BEATEN_GOT_CROWN,
        BEATEN_GOT_COINS,
        BEATEN_COMPLETE
    }

    #endregion StructsEnums
}

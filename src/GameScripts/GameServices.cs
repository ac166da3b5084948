/*
 * Provides the shared base for a game-services backend: leaderboard loading, local tracking of the
 * player's best recent scores, score submission and login polling, with platform work left
 * abstract. RefreshScores calls LoadLeaderboard, which rejects offline or logged-out requests,
 * throttles repeats per leaderboard and scope pair, and queues the board so only the front entry
 * loads at a time. The subclass fetches in PlatformLoadScores and calls LoadScoresComplete to
 * start the next queued board. Init must run before any score call, because it creates the
 * recent-score records that submission, validation and the floating player row all read.
 */
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;

public abstract class GameServices
{
	public enum GameServicesPreference
	{
		UNREQUESTED,
		ENABLED,
		DISABLED
	}

    /// <summary>
    /// Slot counts for the time and user scope dimensions of RequestRecord; every cast TimeScope
    /// value must stay below 3 and every UserScope value below 2, or the flat index overruns the
    /// array.
    /// </summary>
    public const int TimeScopeTotal = 3;
    public const int UserScopeTotal = 2;

    public enum GameServicesProvider
    {
        PROTONET,
        GAME_CENTER,
        GOOGLE_PLAY,
        GAME_CIRCLE,
        PLAYFAB
    }

    public delegate void ReconcileAchievementEvent();

	public abstract class LeaderboardBase
	{

        public enum LoadResult
		{
			NONE,
			LOADING,
			LOADED,
			LOADED_CACHED,
			FAILED,
			EMPTY,
			OFFLINE,
			UNAUTHORISED
		}

		public delegate void LoadEvent();

		protected LoadResult m_loadstate;

		protected GameServices m_parentService;
		private GameServicesDefines.Leaderboards m_currentId;

		/// <summary>
		/// Both callbacks start as no-op lambdas so they can be invoked without a null check;
		/// assigning null instead would make SetLoadState throw.
		/// </summary>
		public System.Action<LoadResult> OnRefreshResult = (LoadResult result) => { };
        public System.Action OnRefreshRequired = () => { };

		protected UserScope m_collectionType;
		protected TimeScope m_collectionTimeSpan = TimeScope.AllTime;

		public LeaderboardBase(GameServices parentService)
		{
			m_parentService = parentService;
		}

		public LoadResult Loadstate { get { return m_loadstate; } }
		public bool IsWaitingForScores { get { return m_loadstate == LoadResult.LOADING; } }

		/// <summary>
		/// A NONE result from LoadLeaderboard means the request was throttled, so the previous
		/// state is kept and returned instead of being overwritten.
		/// </summary>
		public LoadResult RefreshScores()
		{
			LoadResult result = m_parentService.LoadLeaderboard(this);

			if(result != LoadResult.NONE)
				m_loadstate = result;

			return m_loadstate;
		}

		public void DoRefresh()
		{
            if(OnRefreshRequired != null)
    			OnRefreshRequired();
		}

        /// <summary>
        /// Resets the load state to NONE but leaves any loaded rows and floating row in place until
        /// the next load or ClearScores.
        /// </summary>
        public void Init(GameServicesDefines.Leaderboards id, UserScope col, TimeScope timeSpan)
		{
			m_loadstate = LoadResult.NONE;
            m_currentId = id;
			m_collectionType = col;
			m_collectionTimeSpan = timeSpan;
		}

        public TimeScope TimeSpan { get { return m_collectionTimeSpan; } }
		public UserScope CollectionType { get { return m_collectionType; } }

        public GameServicesDefines.Leaderboards LeaderboardId { get { return m_currentId; } }

        public string PlatformLeaderboardId 
        { 
            get 
            { 
                return GameServicesDefines.GetPlatformLeaderboardId(m_currentId, m_parentService.Provider); 
            }
        }

		public struct GameServicesLeaderboardRow
		{
			private int m_rank;
			private string m_playerName;
			private string m_playerId;
			private long m_score;
			private UnityEngine.Texture2D m_avatar;

			public GameServicesLeaderboardRow(int rank, string playerId, string playerName, long score, UnityEngine.Texture2D avatar = null)
			{
				m_rank = rank;
				m_playerName = playerName;
				m_playerId = playerId;
				m_score = score;
				m_avatar = avatar;
			}

			public int Rank { get { return m_rank; } }

			public string PlayerName { get { return m_playerName; } }

			public string PlayerId  { get { return m_playerId; } }

			public long Score { get { return m_score; } }


			public UnityEngine.Texture2D Avatar { get { return m_avatar; } }

			/// <summary>
			/// Used by GetRow to push rows below an inserted floating row down by one place; the
			/// row is a struct, so only the returned copy changes.
			/// </summary>
			internal void ShiftRank(int shift)
			{
				m_rank += shift;
			}
		}

		protected abstract GameServicesLeaderboardRow GetRowInternal(int index);
		protected abstract int GetNumRowsInternal();
		protected abstract int GetPlayerIndexInternal();

		private GameServicesLeaderboardRow m_floatingPlayerRow;
		private int floatingShiftStart = -1;
		private int floatingShiftStop = -1;
		public void ResetFloatingPlayerScore()
		{
			floatingShiftStop = floatingShiftStart = -1;
		}

		/// <summary>
		/// Works out where the local score would sit and records the range of rows it displaces.
		/// Example with higher-is-better rows A 100, B 90, P 80, C 70, player at index 2 and local
		/// score 95: stop is 2, the scan finds A still ahead, so start is 1. The floating row then
		/// shows at index 1 with rank 2, B moves to index 2 with rank 3, and the player's old row
		/// drops out. If the score does not pass the comparison against the player's own row, start
		/// and stop keep their earlier values.
		/// </summary>
		public void SetFloatingPlayerScore(long score, string playerId, string playerName, UnityEngine.Texture2D avatar)
		{
			ComparisonType comparison = GameServicesDefines.GetLeaderboardComparison(m_currentId);
			int playerIndex = GetPlayerIndexInternal();
			if (playerIndex >= 0)
			{
				var row = GetRowInternal(playerIndex);
				// Only a local score that passes the comparison against the listed row replaces
				// it; the listed score is cast to int before the comparison.
				if (score.Comparison((int)row.Score, comparison))
				{
					floatingShiftStop = playerIndex;
                    if (playerIndex > 0)
					{
						int index = playerIndex - 1;
						floatingShiftStart = 0;
						// Walks upward from just above the player until a row still ranks ahead of
						// the local score; the floating row goes directly below it, or at 0 if
						// none does.
						while (index >= 0)
						{
							var testRow = GetRowInternal(index);
							if (testRow.Score.Comparison(score, comparison))
							{
								floatingShiftStart = index + 1;
								break;
							}
							index--;
						}
					}
					else
					{
						floatingShiftStart = 0;
						floatingShiftStop = 0;
					}
				}
			}
			else
			{
				// The player is not listed, so the floating row is appended at the end (stop
				// equals the row count) and then moved up past every row it beats.
				floatingShiftStop = GetNumRowsInternal();
				int index = floatingShiftStop -1;
				floatingShiftStart = 0;
				while (index >= 0)
				{
					if (GetRowInternal(index).Score.Comparison(score, comparison))
					{
						floatingShiftStart = index + 1;
						break;
					}
					index--;
				}
			}
			// The rank is taken as the insert position plus one, so it assumes the platform ranks
			// match list positions.
			m_floatingPlayerRow = new GameServicesLeaderboardRow(floatingShiftStart + 1, playerId, playerName, score, avatar);
		}

		public GameServicesLeaderboardRow GetRow(int index)
		{
			// Indices between start and stop read the row one above them, which hides the row at
			// stop; rows after stop are unchanged.
			if (HasFloatingPlayer())
			{
				if (index == floatingShiftStart)
					return m_floatingPlayerRow;
				else if (index > floatingShiftStart && index <= floatingShiftStop)
				{
					var row = GetRowInternal(index - 1);
					row.ShiftRank(1);
					return row;
				}
				else
					return GetRowInternal(index);
			}
			return GetRowInternal(index);
		}

		private bool HasFloatingPlayer()
		{
			return floatingShiftStart != -1;
		}

		public int GetNumRows()
		{
			// A row count is added only when the floating row was appended for an unlisted player;
			// when it replaces the player's own row the count stays the same.
			if (HasFloatingPlayer() && floatingShiftStop == GetNumRowsInternal())
				return floatingShiftStop + 1;
			else
				return GetNumRowsInternal();
		}

		public int GetPlayerIndex()
		{
			if (HasFloatingPlayer())
				return floatingShiftStart;
			else
				return GetPlayerIndexInternal();
		}

		/// <summary>
		/// Searches through GetRow, so a floating row can match; when nothing matches it returns a
		/// row with rank 0 and null id and name.
		/// </summary>
		internal GameServicesLeaderboardRow GetRowByPlayerId(string friendId)
		{
			for (int i = 0; i < GetNumRows(); i++)
			{
				var row = GetRow(i);
				if (row.PlayerId == friendId)
				{
					return row;
				}
			}
			return new GameServicesLeaderboardRow(0,null,null,0,null);
		}

		/// <summary>
		/// Returns -1 when no row carries this player id.
		/// </summary>
		internal long GetScoreByPlayerId(string friendId)
		{
			for (int i = 0; i < GetNumRows(); i++)
			{
				var row = GetRow(i);
				if (row.PlayerId == friendId)
				{
					return row.Score;
				}
			}
			return -1;
		}

		internal virtual void ClearScores()
		{
			ResetFloatingPlayerScore();
		}
	}

	public abstract class LeaderboardInternal : LeaderboardBase
	{
		public LeaderboardInternal(GameServices parent) : base(parent)
		{}

		/// <summary>
		/// With silent set, the state changes without calling OnRefreshResult listeners.
		/// </summary>
		public void SetLoadState(LoadResult s, bool silent = false)
		{
            UnityEngine.Debug.Log("OnLoadstateChanged " + s);
			m_loadstate = s;
			if (!silent)
				OnRefreshResult(s);
		}

		/// <summary>
		/// Called by a subclass once its rows are stored. The floating row is rebuilt from the
		/// parent's recent score, and -1 there means none is held. The empty test runs after that,
		/// so a board whose only row is the local score still counts as loaded.
		/// </summary>
		protected void BaseSetLoaded(bool cached)
		{
			ResetFloatingPlayerScore();
			long score = m_parentService.GetRecentScore(this.LeaderboardId);
			if(score >= 0)
				SetFloatingPlayerScore(score, m_parentService.PlayerId, m_parentService.PlayerDisplayName, m_parentService.GetCurrentPlayerAvatar());

			if (GetNumRows() > 0)
				SetLoadState(cached ? LoadResult.LOADED_CACHED : LoadResult.LOADED);
			else
				SetLoadState(LoadResult.EMPTY);
		}
	}

    /// <summary>
    /// Keeps the last request time for each user and time scope pair of one leaderboard in a flat
    /// array. Example: UserScope value 1 and TimeScope value 2 give slot 1 * 3 + 2 = 5. Unset slots
    /// hold 0.
    /// </summary>
    protected class RequestRecord
	{
        public float[] m_lastRequestTime = new float[UserScopeTotal * TimeScopeTotal];

		public float GetLastReqTime(UserScope collection, TimeScope span)
		{
			int index = ((int)collection * TimeScopeTotal) + (int)span;
			return m_lastRequestTime[index];
		}

		public void SetLastReqTime(UserScope collection, TimeScope span)
		{
			int index = ((int)collection * TimeScopeTotal) + (int)span;
			m_lastRequestTime[index] = UnityEngine.Time.realtimeSinceStartup;
		}
	}
	
	/// <summary>
	/// Holds the best score known locally for one leaderboard, with -1 meaning none, and whether
	/// the server has confirmed it.
	/// </summary>
	public class RecentScoreRecord
	{
		private GameServicesDefines.Leaderboards m_id;
		private long m_score;
		private bool m_isServerValidated = false;

		public RecentScoreRecord(int index) 
		{
			m_id = (GameServicesDefines.Leaderboards)index;
			Init();
		}

		public void Init()
		{
			m_score = -1;
			m_isServerValidated = false;
		}

		private void SetNewScore(long newScore)
		{
			m_score = newScore;
			m_isServerValidated = false;
		}

		/// <summary>
		/// Accepts the first score, or one that passes the leaderboard's comparison against the
		/// stored score; an accepted score clears the server flag. Returns false when the score is
		/// rejected.
		/// </summary>
		public bool SetScore(long newScore)
		{
			if (m_score != -1)
			{
				if (newScore.Comparison(m_score, GameServicesDefines.GetLeaderboardComparison(m_id)))
				{
					SetNewScore(newScore);
					return true;
				}
			}
			else
			{
				SetNewScore(newScore);
				return true;
			}
			return false;
		}

		public long Score { get { return m_score; } }

		/// <summary>
		/// A server score that beats or equals the first entry is taken and marked confirmed.
		/// Returns false only when the local score is unconfirmed and differs from the server's,
		/// meaning the local score is still ahead and the server has not got it.
		/// </summary>
		public bool ValidateScoreFromServer(long serverScore)
		{
			if (SetScore(serverScore))
			{
				m_isServerValidated = true;
				return true;
			}
			else
			{
				if (!m_isServerValidated && m_score != serverScore)
				{
					m_isServerValidated = false;
					return false;
				}
				else
					return true;
			}
		}

		public bool IsSet { get { return m_score != -1; } }

		public bool IsServerValidated { get { return m_isServerValidated; } }
	}

	protected List<LeaderboardInternal> m_currentLeaderBoardRequest = new List<LeaderboardInternal>();
	
    private Dictionary<int, RequestRecord> m_requestRegister = new Dictionary<int, RequestRecord>();
	protected List<LeaderboardBase> m_allocatedLeaderboards = new List<LeaderboardBase>();
	/// <summary>
	/// One record per leaderboard enum value, indexed by that value; all four are created in Init.
	/// </summary>
	private RecentScoreRecord[] m_recentScores = new RecentScoreRecord[4];

	private bool m_loggedIn = false;

	private bool m_isOnline = false;

	private string m_lastLoginId;

	public System.Action<GameServices> OnLoginChanged;
	public System.Action<string> OnLoginError;

	public abstract UnityEngine.Texture2D GetCurrentPlayerAvatar();

	private float m_loginStatusTimer = 0;

	protected bool m_debug = true;

	private GameServicesPreference m_preference;

	protected GameServicesProvider m_provider;

	public abstract string Username { get; }

	public abstract string PlayerDisplayName { get; }

	public abstract string PlayerId { get; }

    /// <summary>
    /// The setter stores the choice in the save data and then logs out on DISABLED or logs in on
    /// ENABLED; UNREQUESTED changes neither the login state nor triggers a call.
    /// </summary>
    public GameServicesPreference EnabledPreference 
    {
        get
        {
            return m_preference;
        }
        set
        {
            m_preference = value;

            Game.Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_GAME_SERVICES, (int)value);

            if (m_preference == GameServicesPreference.DISABLED)
            {
                if (IsLoggedIn())
                    LogOut();
            }
            else if (m_preference == GameServicesPreference.ENABLED)
            {
                if (!IsLoggedIn())
                    LogIn();
            }
        }
    }

    public GameServicesProvider Provider { get { return m_provider; } }

	public abstract void LogIn();
	public abstract void LogOut();

	protected abstract bool SubmitScoreInternal(long score, string boardId, ulong playerData);

	public abstract LeaderboardBase CreateLeaderboard();

	private const float LOGIN_STATUS_INTERVAL = 5;

    protected string GetPlatformLeaderboardId(GameServicesDefines.Leaderboards id)
    { return GameServicesDefines.GetPlatformLeaderboardId(id, m_provider); }

	public event ReconcileAchievementEvent OnReconcileAchievements;

	protected void ReconcileAchievements()
	{
		if(OnReconcileAchievements != null)
			OnReconcileAchievements();
	}

	protected virtual float GetMinRequestInterval() {
		return 300;
	}

	/// <summary>
	/// Passes when this leaderboard has never been requested, or when more time than
	/// GetMinRequestInterval (300 s unless overridden) has gone by since the last request for the
	/// same scope pair.
	/// </summary>
	protected bool HasRequestIntervalPassed(LeaderboardBase lb)
	{
		float minInterval = GetMinRequestInterval();

        int index = (int)lb.LeaderboardId;

        RequestRecord lastReqTimes;
        bool ret = !m_requestRegister.TryGetValue(index, out lastReqTimes) || (UnityEngine.Time.realtimeSinceStartup - lastReqTimes.GetLastReqTime(lb.CollectionType, lb.TimeSpan) > minInterval);
		
		return ret;
	}

	public long GetRecentScore(GameServicesDefines.Leaderboards leaderboardId)
	{
		return m_recentScores[(int)leaderboardId].Score;
	}

	public void ClearRecentScores()
	{
		for (int i = 0; i < m_recentScores.Length; i++)
			m_recentScores[i].Init();
	}

	/// <summary>
	/// Only leaderboard ids 1 to 3 are handled. A null server score means the server has none, so
	/// any held local score is resubmitted when asked. A present score is resubmitted only when the
	/// local score is unconfirmed and ahead of it.
	/// </summary>
	public void ValidateRecentScore(GameServicesDefines.Leaderboards leaderboardId, long? score, bool attemptResubmit = false)
	{
		if ((int)leaderboardId > 0 && (int)leaderboardId < 4)
		{
			if (score.HasValue)
			{
				if (!m_recentScores[(int)leaderboardId].ValidateScoreFromServer(score.Value))
				{
					if (attemptResubmit)
						SubmitScoreInternal(m_recentScores[(int)leaderboardId].Score, GetPlatformLeaderboardId(leaderboardId), 0);
				}
			}
			else
			{
				if (m_recentScores[(int)leaderboardId].IsSet)
					if (attemptResubmit)
						SubmitScoreInternal(m_recentScores[(int)leaderboardId].Score, GetPlatformLeaderboardId(leaderboardId), 0);
			}
		}
	}

	private RecentScoreRecord GetRecentScoreRecord(GameServicesDefines.Leaderboards leaderboardId)
	{
		return m_recentScores[(int)leaderboardId];
	}

	/// <summary>
	/// betterLocal is the score to send. If the new score is rejected but the stored one is
	/// unconfirmed, the stored one is returned with true, so an unconfirmed better local score is
	/// sent again instead.
	/// </summary>
	public bool SubmitRecentScore(GameServicesDefines.Leaderboards leaderboardId, long score, out long betterLocal)
	{
        UnityEngine.Debug.Log("Game Services Base - Submitting score");
		betterLocal = score;

		RecentScoreRecord rsr = GetRecentScoreRecord(leaderboardId);

		bool valueChanged = rsr.SetScore(score);
		if (!valueChanged && !rsr.IsServerValidated)
		{
			betterLocal = rsr.Score;
			valueChanged = true;
		}

		return valueChanged;
	}

	protected void RegisterRequest(LeaderboardBase lb)
	{
        int index = (int)lb.LeaderboardId;

        RequestRecord record;
        if (m_requestRegister.TryGetValue(index, out record))
			record.SetLastReqTime(lb.CollectionType, lb.TimeSpan);
        else
        {
            record = new RequestRecord();
            record.SetLastReqTime(lb.CollectionType, lb.TimeSpan);
            m_requestRegister[index] = record;
        }
	}

	/// <summary>
	/// Returns the first blocking condition, checking offline before login, or NONE to let the load
	/// go ahead.
	/// </summary>
	protected LeaderboardBase.LoadResult TestFailures(LeaderboardInternal leaderboard)
	{
		if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
		{
			return LeaderboardBase.LoadResult.OFFLINE;
		}
		else
		if (!IsLoggedIn())
		{
			return LeaderboardBase.LoadResult.UNAUTHORISED;
		}
		return LeaderboardBase.LoadResult.NONE;
	}

	public virtual bool SupportsLeaderboardChallenges() { return false; }
	public virtual void IssueLeaderboardChallenge(string leaderboardId, string message, string friendId) { UnityEngine.Debug.Log("IssueLeaderboardChallenge not supported"); }

	/// <summary>
	/// Creates the recent-score records before reading the saved preference; every score method
	/// reads m_recentScores and fails if it is still empty.
	/// </summary>
	public virtual void Init() 
	{
		for (int i = 0; i < m_recentScores.Length; i++)
			m_recentScores[i] = new RecentScoreRecord(i);

		m_preference = (GameServicesPreference)Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_GAME_SERVICES);
	}

	/// <summary>
	/// When logged out, the score is only kept in the local record and false is returned. When
	/// logged in, the better of the new and unconfirmed local score goes to customTargetId if
	/// given, else to the platform leaderboard id.
	/// </summary>
	public bool SubmitScore(long score, GameServicesDefines.Leaderboards leaderboard, string customTargetId = null, ulong playerData = 0)
	{
        string platformLBId = GetPlatformLeaderboardId(leaderboard);

        if (IsLoggedIn())
		{
			long betterLocal;
			if (SubmitRecentScore(leaderboard, score, out betterLocal))
			{
				string boardId = customTargetId.NotNullOrEmpty() ? customTargetId : GetPlatformLeaderboardId(leaderboard);
				return SubmitScoreInternal(betterLocal, boardId, playerData);
			}
		}
		else
		{
			long betterLocal;
			SubmitRecentScore(leaderboard, score, out betterLocal);
		}

        return false;
	}

	/// <summary>
	/// Outside gameplay, checks about every five seconds whether login, online state or player id
	/// changed. On a change it notifies listeners first and then stores the new values.
	/// </summary>
	public virtual void UpdateService(bool inGame) 
	{
		m_loginStatusTimer += UnityEngine.Time.deltaTime;

		if (!inGame && m_loginStatusTimer > LOGIN_STATUS_INTERVAL)
		{
			m_loginStatusTimer = 0;
			if (IsLoggedIn() != m_loggedIn || Game.IsOnline() != m_isOnline || m_lastLoginId != PlayerId)
			{
				LoginStatusChanged();
				m_lastLoginId = PlayerId;
				m_loggedIn = IsLoggedIn();
				m_isOnline = Game.IsOnline();
			}
		}
	}

	private void LoginStatusChanged()
	{
		if (IsLoggedIn())
		{
		}
        else
        {
            // Logged-out players lose their local scores, so a later login does not submit another
            // account's results.
            ClearRecentScores();
        }

		if(OnLoginChanged != null)
			OnLoginChanged(this);
	}

	public abstract bool IsLoggedIn();

    public virtual void ShowNativeLeaderboardUI(string boardId)
    {
        UnityEngine.Debug.Log("ShowNativeLeaderboardUI Not Implemented");
    }

    public virtual void ShowNativeLeaderboardUI()
    {
        UnityEngine.Debug.Log("ShowNativeLeaderboardUI Not Implemented");
    }

	protected virtual void ReportAchievement(string achievementId)
	{
		UnityEngine.Debug.Log("Game Services Base : Reporting Achievement " + achievementId);
	}

    public virtual void ShowNativeAchievementUI()
    {
        UnityEngine.Debug.Log("ShowNativeAchievementUI Not Implemented");
    }

	protected virtual void ReportAchievementProgress(string achievementId, float percantageComplete)
	{
        UnityEngine.Debug.Log("Game Services Base : Reporting Achievement Progress" + achievementId + percantageComplete);
	}

	protected LeaderboardBase AllocateLeaderboard(LeaderboardBase lb)
	{
		m_allocatedLeaderboards.Add(lb);
		return lb;
	}

	/// <summary>
	/// The cast needs every leaderboard passed here to derive from LeaderboardInternal. A board
	/// that is already queued behind another returns LOADING without starting a load. Only the
	/// board that becomes the sole queue entry starts a platform load and has its request time
	/// recorded.
	/// </summary>
	public LeaderboardBase.LoadResult LoadLeaderboard(LeaderboardBase leaderboard)
	{
		UnityEngine.Debug.Log("LoadLeaderboard " + leaderboard.PlatformLeaderboardId);
		LeaderboardInternal lbi = (LeaderboardInternal)leaderboard;

		LeaderboardBase.LoadResult testResult = TestFailures(lbi);
		if (testResult != LeaderboardBase.LoadResult.NONE)
			return testResult;

		if (!HasRequestIntervalPassed(leaderboard))
		{
			return LeaderboardBase.LoadResult.NONE;
		}

		PushScoreRequest(lbi);

		if(m_currentLeaderBoardRequest.Count > 1)
			return LeaderboardBase.LoadResult.LOADING;

		PlatformLoadScores(leaderboard);

		RegisterRequest(leaderboard);

		return LeaderboardBase.LoadResult.LOADING;
	}

	/// <summary>
	/// Adds the board only once, so repeated refreshes while it is queued do not load it twice.
	/// </summary>
	private void PushScoreRequest(LeaderboardInternal leaderboardInternal)
	{
		for (int i = 0; i < m_currentLeaderBoardRequest.Count; i++)
		{
			if (m_currentLeaderBoardRequest[i] == leaderboardInternal)
				return;
		}
		m_currentLeaderBoardRequest.Add(leaderboardInternal);
	}

	public virtual void RequestAvatar(string playerId)
	{
		
	}

    /// <summary>
    /// Always sends to the PlayFab service and also to the native one when it exists.
    /// </summary>
    internal static void SubmitScoreCombined(int score, GameServicesDefines.Leaderboards leaderboard)
    {
        Game.GameServicesPlayfab.SubmitScore(score, leaderboard, null, 0UL);
        if (Game.GameServicesNative.NotNull())
            Game.GameServicesNative.SubmitScore(score, leaderboard, null, 0UL);
    }

    internal static void ReportAchievementCombined(string achievementId)
    {
        if(Game.GameServicesNative.NotNull())
            Game.GameServicesNative.ReportAchievement(achievementId);
    }

    internal static void ReportAchievementProgressCombined(string achievementId, float percentageComplete)
    {
        if (Game.GameServicesNative.NotNull())
            Game.GameServicesNative.ReportAchievementProgress(achievementId, percentageComplete);
    }

    protected abstract void PlatformLoadScores(LeaderboardBase leaderboard);

	/// <summary>
	/// The subclass calls this when the front board's load finishes. It removes that board and
	/// starts the next queued one. Calling it with an empty queue only logs an error.
	/// </summary>
	protected void LoadScoresComplete()
	{
		if (m_currentLeaderBoardRequest.Count > 0)
		{
			m_currentLeaderBoardRequest.RemoveAt(0);
			if (m_currentLeaderBoardRequest.Count > 0)
			{
				PlatformLoadScores(GetRequestingLeaderboard());
			}
		}
		else
			UnityEngine.Debug.LogError("LoadScoresComplete No Leaderboards in request list???!");
	}

	/// <summary>
	/// The board currently loading, or null when the queue is empty; platform callbacks use it to
	/// find which board to fill.
	/// </summary>
	public LeaderboardInternal GetRequestingLeaderboard()
	{
		return m_currentLeaderBoardRequest.Count <= 0 ? null : m_currentLeaderBoardRequest[0];
	}

	public virtual bool IsBusy()
	{
		return false;
	}
}

/*
 * Runs the daily challenge screen as a small state machine. SetUpScreen checks a fixed priority
 * list of conditions and shows one panel: locked, award, beaten or new friend challenge, error,
 * busy, tutorial, login incentive, or the friends leaderboard. The leaderboard object reports load
 * results through OnRefreshResult, and backend events arrive through subscriptions made in Init
 * and OnEnable; all of these paths end in the same To* methods, which set m_state.
 * AllowStateChange stops those callbacks from replacing an info, error or locked panel.
 * UpdateLeaderboard must be called every frame; it handles the busy timeout and the periodic
 * refresh.
 */
using static GameServices;
using PlayFab.ClientModels;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UILeaderboard : MonoBehaviour
{
    /// <summary>
    /// Seconds between periodic refreshes in UpdateLeaderboard. Doubled (120 s), it is also the
    /// idle limit: refreshes stop once the screen has gone that long without a touch.
    /// </summary>
    private const float CHALLENGE_STATS_REFRESH_TIME = 60.0f;

    [SerializeField]
    private Transform m_entriesContainer;
    [SerializeField]
    private UnityEngine.UI.ScrollRect m_entriesScroller;

    [SerializeField]
    private UILeaderboardEntry m_leaderboardPrefab;
    [SerializeField]
    private UILeaderboardEntry m_worldLeaderboardPrefab;

    [SerializeField]
    private Transform m_addFriends;
    [SerializeField]
    private Transform m_facebookLogin;
    [SerializeField]
    private Transform m_loading;
    [SerializeField]
    private Text m_loadingText;
    [SerializeField]
    private GameObject m_error;
    [SerializeField]
    private Text m_errorText;
    [SerializeField]
    private GameObject m_loginInfo;

    [SerializeField]
    private UIFriendProfile m_friendProfile;
    [SerializeField]
    private UIPlayerProfile m_playerProfile;

    [SerializeField]
    private UIWorldInfo m_worldInfo;
    [SerializeField]
    private GameObject m_lockedInfo;
    [SerializeField]
    private GameObject m_lock;
    [SerializeField]
    private UIGeneralInfo m_generalInfo;
    [SerializeField]
    private UILoginIncentive m_loginIncentive;
    [SerializeField]
    private UIChallengeTutorial m_tutorialInfo;
    [SerializeField]
    private UIButton m_generalInfoButton;
    [SerializeField]
    private GameObject m_generalInfoPulse;
    [SerializeField]
    private Text m_lockedRequirementText;
    [SerializeField]
    private Text m_lockedRemainingText;

    [SerializeField]
    private Sprite m_crownIcon;
    public UIPlayerProfile PlayerProfile { get { return m_playerProfile; } }
    public UIGeneralInfo GeneralInfo { get { return m_generalInfo; } }
    public Sprite CrownIcon { get { return m_crownIcon; } }

    public enum StateType
    {
        NONE = 0,   // Initial
        LOGIN = 1,  // Not logged into facebook
        LEADERBOARD = 2,    // Normal state
        INFO_PANEL = 3, // This is used for all sorts of info panels (i.e. OutOfRange, Download, World...)
        ERROR = 4,
        BUSY = 5,
    };

    private StateType m_state;

    private string m_currentError;

    /// <summary>
    /// The friends-only, today-scoped daily challenge leaderboard. It is set to null by
    /// OnPrimaryGameServicesChange, and the next SetUpScreen creates it again.
    /// </summary>
    private GameServices.LeaderboardBase m_friendScores;
    /// <summary>
    /// Seconds since the last periodic refresh. It only grows while the player has touched the
    /// screen recently, and it resets only when a refresh fires.
    /// </summary>
    private float m_worldScoreRefreshTicker;
    /// <summary>
    /// Seconds spent in the BUSY state. ToBusy resets it, and UpdateLeaderboard turns BUSY into an
    /// error once it passes 30.
    /// </summary>
    private float m_timeInBusy;
    /// <summary>
    /// Every row object that AddScores creates, including the world and placeholder rows.
    /// DestroyEntries destroys them all before a rebuild, so rows never pile up.
    /// </summary>
    private List<UILeaderboardEntry> m_leaderboardEntries = new List<UILeaderboardEntry>();

    [SerializeField]
    private Sprite m_worldBeatenIcon;
    public float WorldScoreRefreshTicker { get { return m_worldScoreRefreshTicker; } set { m_worldScoreRefreshTicker = value; } }
    public Sprite WorldBeatenIcon { get { return m_worldBeatenIcon; } }

    [SerializeField]
    private Sprite m_unknownIcon;
    public Sprite UnknownIcon { get { return m_unknownIcon; } }

    /// <summary>
    /// A single static builder shared by all FormatTime calls. Each call returns its own string
    /// from ToString.
    /// </summary>
    private static StringBuilder m_timeBuilder = new StringBuilder();

    /// <summary>
    /// Sets up subscriptions that last beyond enable and disable. Because they stay live while the
    /// panel is hidden, OnFacebookConnected and OnChallengeError check activeInHierarchy
    /// themselves.
    /// </summary>
    internal void Init()
    {
        m_friendScores = null;

        Game.Instance.OnPrimaryGameServicesChange += OnPrimaryGameServicesChange;

        m_state = StateType.NONE;
        Game.Backend.m_onFacebookLoginComplete += OnFacebookConnected;
        Game.DailyChallengeManager.OnChallengeError += OnChallengeError;
    }

    /// <summary>
    /// Picks the panel to show. The first true condition in the else-if chain wins, so the order is
    /// the priority. For example, a locked mode beats a pending star award, and a pending award
    /// beats being offline. Callers reset m_state to NONE first, so the leaderboard callbacks can
    /// change state afterwards.
    /// </summary>
    internal void SetUpScreen(bool firstEntry = false)
    {
        if (m_friendScores.IsNull())
        {
            CreateLeaderboard();
        }

        if (firstEntry)  // Set these vars so we wont go into all conditional code below.
        {
            // NONE is one of the states AllowStateChange accepts, so the refresh callbacks can
            // switch panels after the screen is first entered.
            m_state = StateType.NONE;
        }

        if (Game.DailyChallengeManager.IsCompleted())
        {
            // When today's challenge is completed, the player's best score is passed to the
            // leaderboard through SetFloatingPlayerScore.
            m_friendScores.SetFloatingPlayerScore(Game.DailyChallengeManager.GetBestScore(), Game.Backend.UserId, Game.Backend.PlayerDisplayName, Game.Backend.PlayerPic());
        }

        // Every branch below shows only its own panel, so all panels are cleared first.
        // ToLoginIncentive relies on this because it does not hide anything itself.
        HideAllPanels();

        BackendManager.FacebookChallengesNew.ChallengeRecord newChallenge = GetNewChallenge();
        BackendManager.FacebookChallengesNew.ChallengeRecord beatenChallenge = null;
        // A beaten challenge is looked up only when no new challenge is pending, so at most one
        // friend challenge is shown per pass.
        if (newChallenge == null)
        {
            beatenChallenge = GetBeatenChallenge();
        }

        if (!Game.DailyChallengeManager.IsModeEnabled())
        {
            ToLocked();
        }

        else if (Game.DailyChallengeManager.NeedToAwardStar)
        {
            ToPlayerProfile();
        }

        else if (Game.DailyChallengeManager.NeedToAwardBeatWorldBest)
        {
            ToWorldInfo();
        }

        else if (beatenChallenge != null)
        {
            ToFriendChallengeBeaten(beatenChallenge);
        }

        else if (!Game.IsOnline())
        {
            ToError("GAME/DAILY_OFFLINE");
        }

        else if (Game.DailyChallengeManager.ErrorGettingChallenge)
        {
            ToError("GAME/DAILY_FETCH_ERROR");
        }

        else if (!Game.DailyChallengeManager.IsModeReady())
        {
            // The challenge data has not arrived yet. The busy panel is left after 30 s by the
            // timeout in UpdateLeaderboard if nothing replaces it sooner.
            ToBusy(TermDefines.FETCHING_CHALLENGE);
        }

        else if (!Game.DailyChallengeManager.IsValidVersion())
        {
            ToError("GAME/DAILY_LB_ERROR_VERSION");
        }

        else if (Game.Backend.IsLoggingIn() || Game.Backend.IsConnecting())
        {
            ToBusy(TermDefines.FETCHING_CHALLENGE);
        }

        else if (!Game.DailyChallengeManager.HasSeenChallenge())
        {
            ToNewChallenge();
        }

        else if (newChallenge != null)
        {
            ToNewFriendChallenge(newChallenge);
        }

        else if (!Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.FACEBOOK_INCENTIVE) && Game.DailyChallengeManager.HasBeatenWorldScore && !Game.Backend.IsLoggedInAndOnFacebook())
        {
            ToLoginIncentive();
        }

        else
        {
            // This is the default branch, the leaderboard. A Facebook player gets a refresh, whose
            // result chooses the panel. Anyone else goes straight to the leaderboard, which shows
            // the login button at the bottom.
            if (Game.Backend.IsLoggedInAndOnFacebook())
            {
                if (m_friendScores == null)
                {
                    CreateLeaderboard();
                    RefreshLeaderBoard();
                }

                else if (m_friendScores.Loadstate == LeaderboardBase.LoadResult.LOADING)
                {
                    ToBusy(TermDefines.LOADING_LEADERBOARD);
                }
                else
                {
                    RefreshLeaderBoard();
                }
            }

            else
            {
                ToLeaderboard();
            }

            // Once the current game state reports that it has settled, the title darkness is
            // lifted and a player is spawned if none exists.
            if (Game.State.CurrentState.SettleConditionMet())
            {
                Game.UI.ChallengeTitle.HideDarkness();
                if (Game.Player == null)
                {
                    Game.State.CurrentState.SpawnPlayer();
                }
            }
        }
    }

    /// <summary>
    /// True only in NONE, LEADERBOARD or BUSY while the game state is ready. Load and error
    /// callbacks use it so they never overwrite info, error or locked panels that the player must
    /// close.
    /// </summary>
    public bool AllowStateChange()
    {
        if (m_state == StateType.NONE || m_state == StateType.LEADERBOARD || m_state == StateType.BUSY)
        {
            if (Game.State.IsReady)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Asks the leaderboard to refresh and maps the immediate result to a panel. A result still
    /// LOADING shows the busy panel, and the final result arrives later through
    /// OnLeaderboardLoadstateChanged.
    /// </summary>
    public void RefreshLeaderBoard()
    {
        if (m_friendScores.NotNull() && Game.DailyChallengeManager.IsModeReady())
        {
            LeaderboardBase.LoadResult result = m_friendScores.RefreshScores();
            bool wasNewBestScore = Game.DailyChallengeManager.WasLastSubmittedScoreNewBest;

            if (AllowStateChange())
            {
                switch (result)
                {
                    case LeaderboardBase.LoadResult.LOADING:
                        {
                            ToBusy(TermDefines.LOADING_LEADERBOARD);
                            break;
                        }

                    case LeaderboardBase.LoadResult.LOADED:
                    case LeaderboardBase.LoadResult.LOADED_CACHED:
                        {
                            ToLeaderboard();
                            break;
                        }

                    case LeaderboardBase.LoadResult.NONE:
                    case LeaderboardBase.LoadResult.EMPTY:
                        {
                            ToLeaderboard();
                            break;
                        }

                    case LeaderboardBase.LoadResult.FAILED:
                        {
                            // FAILED and UNAUTHORISED both show the same generic leaderboard error
                            // text.
                            ToError("GAME/DAILY_LB_ERROR");
                            break;
                        }

                    // Offline here is an error, but the OFFLINE result delivered to
                    // OnLeaderboardLoadstateChanged shows the leaderboard instead.
                    case LeaderboardBase.LoadResult.OFFLINE:
                        {
                            ToError("GAME/DAILY_OFFLINE");
                            break;
                        }

                    case LeaderboardBase.LoadResult.UNAUTHORISED:
                        {
                            ToError("GAME/DAILY_LB_ERROR");
                            break;
                        }
                    default:
                        {
                            Debug.LogError("RefreshLeaderBoard Unexpected Result " + result);
                            break;
                        }
                }
            }
            else if (m_state == StateType.NONE)
            {
                ToLeaderboard();
            }
        }
        else
        {
            Debug.LogError("Dont call RefreshLeaderBoard if not ready");
        }
    }

    /// <summary>
    /// Deactivates every panel and resets the general info button to disabled. ToLeaderboard and
    /// PulseGeneralInfo are the places that enable the button again.
    /// </summary>
    private void HideAllPanels()
    {
        m_entriesContainer.gameObject.SetActive(false);
        m_friendProfile.gameObject.SetActive(false);
        m_playerProfile.gameObject.SetActive(false);
        m_worldInfo.gameObject.SetActive(false);
        m_error.SetActive(false);
        m_loginInfo.SetActive(false);
        m_addFriends.gameObject.SetActive(false);
        m_lockedInfo.SetActive(false);
        m_loading.gameObject.SetActive(false);
        m_generalInfo.gameObject.SetActive(false);
        m_tutorialInfo.gameObject.SetActive(false);
        m_loginIncentive.gameObject.SetActive(false);

        m_generalInfoButton.Init();
        m_generalInfoButton.DisableButton();
    }

    /// <summary>
    /// With refresh true, all rows are rebuilt from the current data. With false, the existing rows
    /// are only shown again.
    /// </summary>
    public void FillOutLeaderboard(bool refresh)
    {
        if (refresh)
        {
            DestroyEntries();
            AddScores();
        }

        ShowEntries();
    }

    /// <summary>
    /// Builds the rows in display order: friend rows up to the first whose score exceeds the world
    /// score, then the world row, then the rest of the friend rows. After those come a placeholder
    /// for the player if today is not completed, then friends who have no score. Example: friend
    /// scores 100, 200 and 300 with a world score of 250 give 100, 200, world, 300.
    /// </summary>
    private void AddScores()
    {
        List<FriendInfo> friends = new List<FriendInfo>();
        int numRows = 0;
        int playerIndex = -1;
        if (m_friendScores.NotNull())
        {
            numRows = m_friendScores.GetNumRows();
            playerIndex = m_friendScores.GetPlayerIndex();
        }
        Game.Backend.GetNonScoredFriends(m_friendScores, friends);

        // -1 stands for no world score, when there are no stats or the encoded value is 0 or less.
        // Every row with a score above -1 then breaks the first loop immediately, so the world row
        // goes first.
        long worldScore = -1;
        DailyChallengeManager.DailyChallengeStats stats = Game.DailyChallengeManager.GetCurrentChallengeStats();
        if (stats.NotNull())
        {
            worldScore = CharacterDefines.EncodeScore(Game.DailyChallengeManager.GetCurrentWorldScore());
            if (worldScore <= 0)
            {
                worldScore = -1;
            }
        }

        int numRank = 0;
        int row;
        for (row = 0; row < numRows; row++)
        {
            LeaderboardBase.GameServicesLeaderboardRow entry = m_friendScores.GetRow(row);
            // Rows are only split around the world score here; this loop neither sorts nor filters
            // them.
            if (entry.Score > worldScore)
            {
                break;
            }

            UILeaderboardEntry prefab = Instantiate(m_leaderboardPrefab);
            prefab.GetComponent<RectTransform>().SetParent(m_entriesContainer, false);
            // The backing shows on even ranks only, giving alternating row stripes. The world row
            // takes up a rank without setting its backing, so the striping carries on past it.
            prefab.Backing.SetActive((numRank & 1) == 0);
            // In this loop numRank equals row, so comparing it to playerIndex marks the player's
            // own row.
            prefab.SetInfo(this, entry, numRank == playerIndex, false);
            m_leaderboardEntries.Add(prefab);
            numRank++;
        }

        // Instantiate world leaderboard
        UILeaderboardEntry worldBoard = Instantiate(m_worldLeaderboardPrefab);
        worldBoard.GetComponent<RectTransform>().SetParent(m_entriesContainer, false);
        int worldRank = numRank - numRows;
        // A made-up row with an empty id that carries the localised world average label and the
        // world score, or -1 if there is none.
        LeaderboardBase.GameServicesLeaderboardRow worldEntry = new LeaderboardBase.GameServicesLeaderboardRow(numRank, string.Empty, StringTable.Localise(TermDefines.WORLD_AVERAGE), worldScore, null);
        worldBoard.SetInfo(this, worldEntry, false, true);
        m_leaderboardEntries.Add(worldBoard);
        numRank++;

        // Add rest of the scoreboard
        while (row < numRows)
        {
            LeaderboardBase.GameServicesLeaderboardRow entry = m_friendScores.GetRow(row);

            UILeaderboardEntry prefab = Instantiate(m_leaderboardPrefab);
            prefab.GetComponent<RectTransform>().SetParent(m_entriesContainer, false);
            prefab.Backing.SetActive((numRank & 1) == 0);
            prefab.SetInfo(this, entry, row == playerIndex, false);
            m_leaderboardEntries.Add(prefab);
            row++;
            numRank++;
        }

        // Without a completed run the player has no row on the board, so a row with score -1 and
        // the player's own id, name and picture is added to keep them visible.
        if(!Game.DailyChallengeManager.IsCompleted())
        {
    UILeaderboardEntry prefab = Instantiate( m_leaderboardPrefab );
    prefab.GetComponent<RectTransform>( ).SetParent( m_entriesContainer, false );
    prefab.Backing.SetActive( ( numRank & 1 ) == 0 );
    LeaderboardBase.GameServicesLeaderboardRow entry = new LeaderboardBase.GameServicesLeaderboardRow( numRank, Game.Backend.UserId, Game.Backend.PlayerDisplayName, -1, Game.Backend.PlayerPic( ) );
    prefab.SetInfo( this, entry, true, false );
    m_leaderboardEntries.Add( prefab );
    numRank++;
        }

        // Add friends with scores missing from leaderboard
        for( int i = 0; i < friends.Count; i++ )
        {
            UILeaderboardEntry prefab = Instantiate( m_leaderboardPrefab );
            prefab.GetComponent<RectTransform>( ).SetParent( m_entriesContainer, false );
            prefab.Backing.SetActive( ( numRank & 1 ) == 0 );
            LeaderboardBase.GameServicesLeaderboardRow entry = new LeaderboardBase.GameServicesLeaderboardRow( numRank, friends[ i ].FriendPlayFabId, friends[ i ].FacebookInfo.FullName, -1, Game.Backend.GetFriendPic( friends[ i ].FriendPlayFabId ) );
            prefab.SetInfo( this, entry, false, false );
            m_leaderboardEntries.Add( prefab );
            numRank++;
        }
    }

    private void DestroyEntries()
    {
        for (int i = 0; i < m_leaderboardEntries.Count; i++)
        {
            // Entries can already be gone, for example destroyed together with their parent, so
            // Unity's null check skips them.
            if (m_leaderboardEntries[i] != null)
            {
                Destroy(m_leaderboardEntries[i].gameObject);
            }
        }

        m_leaderboardEntries.Clear();
    }

    /// <summary>
    /// Shows the built rows and puts exactly one of the add-friends or Facebook-login buttons at
    /// the bottom, using SetAsLastSibling. Scrolling is allowed only for Facebook players; anyone
    /// else is reset to the top with scrolling locked.
    /// </summary>
    public void ShowEntries()
    {
        if (m_leaderboardEntries != null)
        {
            for (int i = 0; i < m_leaderboardEntries.Count; i++)
            {
                if (m_leaderboardEntries[i] != null)
                {
                    m_leaderboardEntries[i].gameObject.SetActive(true);
                }
            }
        }

        if (Game.Backend.IsLoggedInAndOnFacebook())
        {
            m_addFriends.gameObject.SetActive(true);
            m_facebookLogin.gameObject.SetActive(false);
            m_addFriends.SetAsLastSibling();
        }
        else
        {
            ResetLeaderboardScroller();
            m_addFriends.gameObject.SetActive(false);
            m_facebookLogin.gameObject.SetActive(true);
            m_facebookLogin.SetAsLastSibling();
        }
        m_entriesScroller.vertical = Game.Backend.IsLoggedInAndOnFacebook();

        m_entriesContainer.gameObject.SetActive(true);
    }

    /// <summary>
    /// Backend events that only matter while the screen is visible. OnDisable removes them in the
    /// same pairs.
    /// </summary>
    private void OnEnable()
    {
        Game.Backend.OnFriendPicLoaded += OnFriendPicLoaded;
        Game.Backend.OnFriendListLoaded += OnFriendListLoaded;

        Game.Backend.OnFetchChallengeStatsCallback += OnChallengeStatsUpdated;
        Game.Backend.OnGotNewFacebookRequestsCallback += OnGotFacebookRequests;
    }

    public void OnAddFriends()
    {
        Game.Backend.FacebookAppInvite();
    }

    /// <summary>
    /// A friend request that arrives while the normal leaderboard is showing switches straight to
    /// the new challenge profile. Other states ignore it until the next SetUpScreen.
    /// </summary>
    private void OnGotFacebookRequests()
    {
        if (Game.State.IsReady && m_state == StateType.LEADERBOARD)
        {
            BackendManager.FacebookChallengesNew.ChallengeRecord newChallenge = GetNewChallenge();
            if (newChallenge.NotNull())
            {
                ToNewFriendChallenge(newChallenge);
                return;
            }
        }
    }

    /// <summary>
    /// The record is marked BEATEN before the profile opens, so GetBeatenChallenge, which only
    /// looks for CHALLENGED_BY, will not return it again.
    /// </summary>
    private void ToFriendChallengeBeaten(BackendManager.FacebookChallengesNew.ChallengeRecord beatenRequest)
    {
        beatenRequest.state = BackendManager.FacebookChallengesNew.ChallengeState.BEATEN;
        ShowFriendProfile(beatenRequest.playfabId, beatenRequest.score, UIFriendProfile.ModeType.NEW_CHALLENGE_BEATEN);
    }

    private void ToNewFriendChallenge(BackendManager.FacebookChallengesNew.ChallengeRecord unackedRequest)
    {
        ShowFriendProfile(unackedRequest.playfabId, unackedRequest.score, UIFriendProfile.ModeType.NEW_CHALLENGE);
        // The record moves from CHALLENGED_BY_UNACKED to CHALLENGED_BY, so GetNewChallenge skips
        // it from now on. GetBeatenChallenge can pick it up later.
        unackedRequest.state = BackendManager.FacebookChallengesNew.ChallengeState.CHALLENGED_BY;
    }

    /// <summary>
    /// A player who has seen the tutorial goes to the general info panel. A first-time player gets
    /// the unlock sequence: the lock shrinks to 0.8, at 1 s DoUnlockEffect grows it to 1.2 over 2
    /// s, and at 3 s ShowTutorial replaces the locked panel.
    /// </summary>
    private void ToNewChallenge()
    {
        if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.SEEN_DAILY_TUTORIAL))
        {
            ToGeneralInfo(true);
            Game.UI.ChallengeTitle.ShowDarkness();
        }
        else
        {
            // allowPlayerGrabbing is false, which is passed to ChallengeTitle.ShowLockedInfo while
            // the unlock sequence plays.
            ToLocked(false);
            Game.Entities.SpawnParticle(ParticleDefines.LOCK_BUILDUP, m_lock.transform.position);
            m_lock.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
            LeanTween.delayedCall(1f, DoUnlockEffect);
            LeanTween.delayedCall(3f, ShowTutorial);
        }
    }

    /// <summary>
    /// Returns the first unacknowledged friend challenge that has a non-empty PlayFab id and whose
    /// sender has a score on the friends board (-1 means not found). That score is written into the
    /// record for the profile panel. Returns null for non-Facebook players or when there is no
    /// leaderboard.
    /// </summary>
    private BackendManager.FacebookChallengesNew.ChallengeRecord GetNewChallenge()
    {
        if (Game.Backend.IsLoggedInAndOnFacebook() && m_friendScores.NotNull())
        {
            long worldScore = Game.DailyChallengeManager.GetBestScore();
            BackendManager.FacebookChallengesNew challenges = Game.Backend.FacebookChallenges;
            for (int row = 0; row < challenges.GetNumRequests(); row++)
            {
                BackendManager.FacebookChallengesNew.ChallengeRecord record = challenges.GetRequest(row);
                if (record.state == BackendManager.FacebookChallengesNew.ChallengeState.CHALLENGED_BY_UNACKED && record.playfabId.NotNullOrEmpty())
                {
                    long score = m_friendScores.GetScoreByPlayerId(record.playfabId);
                    if (score != -1)
                    {
                        record.score = score;
                        return record;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Scans the board from the player's own index to the end and returns the first friend there
    /// with a CHALLENGED_BY record, writing that friend's score into it. It needs a best score
    /// other than -1, that is, the player must have a score.
    /// </summary>
    private BackendManager.FacebookChallengesNew.ChallengeRecord GetBeatenChallenge()
    {
        if (m_friendScores.NotNull())
        {
            long worldScore = Game.DailyChallengeManager.GetBestScore();
            if (worldScore != -1)
            {
                BackendManager.FacebookChallengesNew challenges = Game.Backend.FacebookChallenges;
                for (int row = m_friendScores.GetPlayerIndex(); row < m_friendScores.GetNumRows(); row++)
                {
                    LeaderboardBase.GameServicesLeaderboardRow entry = m_friendScores.GetRow(row);
                    BackendManager.FacebookChallengesNew.ChallengeRecord record = challenges.GetRecordByPlayfabId(entry.PlayerId);
                    if (record.NotNull() && record.state == BackendManager.FacebookChallengesNew.ChallengeState.CHALLENGED_BY)
                    {
                        record.score = entry.Score;
                        return record;
                    }
                }
            }
        }

        return null;
    }

    private void DoUnlockEffect()
    {
        Sound.Play(SoundDefines.UNLOCK_DAILY_STAR);
        LeanTween.scale(m_lock, new Vector3(1.2f, 1.2f, 1.0f), 2.0f).setEase(LeanTweenType.easeOutSine);
    }

    private void ShowTutorial()
    {
        m_tutorialInfo.gameObject.SetActive(true);
        m_lockedInfo.SetActive(false);
        Game.Entities.SpawnParticle(ParticleDefines.DAILY_STAR_GET, this.transform.position);
        Game.UI.ChallengeTitle.ShowTutorial();
        Sound.Play(SoundDefines.DAILY_STAR_STING_0);
        m_state = StateType.INFO_PANEL;
    }

    /// <summary>
    /// Fills the locked texts with a requirement of 5 unlocks and the number still missing, clamped
    /// to 0 through 5. For example, 3 unlocked non-premium items show 2 remaining, and 7 show 0.
    /// </summary>
    private void ToLocked(bool allowPlayerGrabbing = true)
    {
        m_lockedInfo.SetActive(true);

        //Show required unlocks and remaining
        string term = StringTable.Localise("GAME/UNLOCK_CHALLENGE_REQUIREMENT");
        if (term.NotNullOrEmpty())
        {
            m_lockedRequirementText.text = string.Format(term, 5);
        }

        term = StringTable.Localise("GAME/UNLOCK_CHALLENGE_REMAINING");
        if (term.NotNullOrEmpty())
        {
            m_lockedRemainingText.text = string.Format(term, Mathf.Clamp(5 - Game.Inventory.GetNumUnlockedNonPremium(), 0, 5));
        }

        Game.UI.ChallengeTitle.ShowLockedInfo(allowPlayerGrabbing);

        m_state = StateType.INFO_PANEL;
    }

    /// <summary>
    /// Builds the daily challenge board with friends-only and today scopes and routes every refresh
    /// result to OnLeaderboardLoadstateChanged. A null m_friendScores is how the rest of the class
    /// knows it must be created again.
    /// </summary>
    private void CreateLeaderboard()
    {
        m_friendScores = Game.GameServicesPlayfab.CreateLeaderboard();
        m_friendScores.Init(GameServicesDefines.Leaderboards.DAILY_CHALLENGE, UnityEngine.SocialPlatforms.UserScope.FriendsOnly,UnityEngine.SocialPlatforms.TimeScope.Today);
        m_friendScores.OnRefreshResult += OnLeaderboardLoadstateChanged;
    }

    /// <summary>
    /// Refreshes only when the leaderboard or busy panel is up, so panels the player must close
    /// stay in place.
    /// </summary>
    private void GameServices_OnLoginChanged()
    {
        if (m_state == StateType.LEADERBOARD || m_state == StateType.BUSY)
        {
            RefreshLeaderBoard();
        }
    }

    /// <summary>
    /// Going back to NONE means the next SetUpScreen starts fresh. The Init subscriptions are not
    /// removed here.
    /// </summary>
    public void OnDisable()
    {
        m_state = StateType.NONE;

        Game.Backend.OnFriendPicLoaded -= OnFriendPicLoaded;
        Game.Backend.OnFriendListLoaded -= OnFriendListLoaded;

        Game.Backend.OnFetchChallengeStatsCallback -= OnChallengeStatsUpdated;
        Game.Backend.OnGotNewFacebookRequestsCallback -= OnGotFacebookRequests;
    }

    /// <summary>
    /// Shows the loading panel with the given localisation term and restarts the 30 s busy timeout
    /// counted in UpdateLeaderboard.
    /// </summary>
    private void ToBusy(string info)
    {
        m_state = StateType.BUSY;

        HideAllPanels();

        m_timeInBusy = 0.0f;

        if (m_loadingText != null)
        {
            m_loadingText.SetLocalisionTerm(info);
        }

        m_loading.gameObject.SetActive(true);

        Game.UI.ChallengeTitle.ShowWait();
    }

    /// <summary>
    /// Each call rebuilds all rows from scratch and asks the challenge manager to update the world
    /// score.
    /// </summary>
    private void ToLeaderboard()
    {
        m_state = StateType.LEADERBOARD;

        HideAllPanels();
        m_generalInfoButton.EnableButton();

        FillOutLeaderboard(true);

        Game.UI.ChallengeTitle.ShowChallengeName();

        Game.DailyChallengeManager.UpdateWorldScore();
    }

    public void ShowFriendProfile(string playerId, long rawScore, UIFriendProfile.ModeType mode)
    {
        // If the profile is already open, nothing changes, so a second request cannot reset a
        // profile that is showing.
        if (!m_friendProfile.gameObject.activeSelf)
        {
            m_state = StateType.INFO_PANEL;
            HideAllPanels();
            m_friendProfile.Show(playerId, rawScore, mode);
        }
    }

    private void ToLoginIncentive()
    {
        m_state = StateType.INFO_PANEL;
        m_loginIncentive.gameObject.SetActive(true);
    }

    public void ToPlayerProfile()
    {
        m_state = StateType.INFO_PANEL;
        HideAllPanels();
        m_playerProfile.Show();
    }

    /// <summary>
    /// Shows the error panel and stores the term in m_currentError; OnPressCloseError uses it to
    /// decide how to recover. A player is spawned if none exists.
    /// </summary>
    private void ToError(string error)
    {
        HideAllPanels();
        m_error.SetActive(true);

        m_errorText.SetLocalisionTerm(error);

        Game.UI.ChallengeTitle.TurnOnDarkness(true); //Keep ON to block front facing click entrance !!

        m_state = StateType.ERROR;

        Game.UI.ChallengeTitle.ShowError();

        m_currentError = error;

        if (Game.Player == null)
        {
            Game.State.CurrentState.SpawnPlayer();
        }
    }

    /// <summary>
    /// Closing any info panel resets to NONE and runs SetUpScreen again, which then shows whatever
    /// has the highest priority.
    /// </summary>
    public void OnPressCloseProfile()
    {
        m_state = StateType.NONE;
        SetUpScreen();
    }

    public void ToWorldInfo()
    {
        m_state = StateType.INFO_PANEL;
        HideAllPanels();
        m_worldInfo.gameObject.SetActive(true);
    }

    public void OnPressShowGeneralInfo()
    {
        ToGeneralInfo(false);
    }

    /// <summary>
    /// On the first view, the tutorial is registered as seen, the panel is forced into
    /// new-challenge mode and the info button pulse is switched off.
    /// </summary>
    private void ToGeneralInfo(bool newChallenge)
    {
        m_state = StateType.INFO_PANEL;

        if (!Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.SEEN_DAILY_TUTORIAL))
        {
            newChallenge = true;
            m_generalInfoPulse.SetActive(false);
            Game.UI.ChallengeTitle.ShowChallengeName();
            Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.SEEN_DAILY_TUTORIAL);
        }

        HideAllPanels();
        if (!m_generalInfo.gameObject.activeSelf)
        {
            m_generalInfo.gameObject.SetActive(true);
        }

        else
        {
            m_generalInfo.SetUpPanel();
        }

        m_generalInfo.SetFirstTime(newChallenge);
    }

    public void OnPressCloseWorldInfo()
    {
        m_state = StateType.NONE;
        SetUpScreen();
    }

    /// <summary>
    /// Marking the challenge as seen keeps SetUpScreen from sending the player back to
    /// ToNewChallenge.
    /// </summary>
    public void OnPressCloseGeneralInfo()
    {
        m_state = StateType.NONE;
        Game.DailyChallengeManager.NotifyHasSeenChallenge();
        SetUpScreen();
    }

    public void OnPressLogin()
    {
        ToLeaderboard();
    }

    /// <summary>
    /// Reacts to the end of a Facebook login, but only while this panel is active in the hierarchy.
    /// After a success the board is created if the mode is ready. The screen refreshes if a board
    /// exists and otherwise stays busy. An error shows the Facebook error, and any other result
    /// rebuilds the screen.
    /// </summary>
    private void OnFacebookConnected(BackendManager.FacebookLoginResult result)
    {
        if (gameObject.activeInHierarchy)
        {
            if (result == BackendManager.FacebookLoginResult.SUCCESS)
            {
                if (m_friendScores == null && Game.DailyChallengeManager.IsModeReady())
                {
                    CreateLeaderboard();
                }
                if (m_friendScores.NotNull())
                {
                    RefreshLeaderBoard();
                }
                else
                {
                    ToBusy(TermDefines.CONNECTING);
                }
            }

            else if (result == BackendManager.FacebookLoginResult.ERROR)
            {
                ToError("GAME/FACEBOOK_ERROR");
            }

            else
            {
                SetUpScreen();
            }
        }
    }

    /// <summary>
    /// The login result arrives later through OnFacebookConnected; until then the busy panel is
    /// shown.
    /// </summary>
    public void OnPressFacebookConnect()
    {
        Game.Backend.LoginWithFacebook();
        ToBusy(TermDefines.CONNECTING);
    }

    /// <summary>
    /// Treats rawScore as milliseconds and formats it with the splits and seconds timer components.
    /// For example, 61500 becomes a TimeSpan of 61.5 seconds.
    /// </summary>
    internal static string FormatTime(long rawScore)
    {
        m_timeBuilder.FormatTimer(new System.TimeSpan(rawScore * System.TimeSpan.TicksPerMillisecond), ExtensionsStringBuilder.TimerComponent.SPLITS, ExtensionsStringBuilder.TimerComponent.SECONDS);
        return m_timeBuilder.ToString();
    }

    /// <summary>
    /// Recovery depends on the stored error. A fetch error reconnects to PlayFab or reloads title
    /// data and waits in busy. A version error opens the store and then rebuilds the screen. An
    /// offline error shows one second of loading before rebuilding.
    /// </summary>
    public void OnPressCloseError()
    {
        m_state = StateType.NONE;
        Game.DailyChallengeManager.ClearError();
        if (Game.Player == null)
        {
            Game.State.CurrentState.SpawnPlayer();
        }

        if (m_currentError == "GAME/DAILY_FETCH_ERROR")
        {
            if (!Game.Backend.IsConnected())
            {
                Game.Backend.ConnectToPlayfab();
            }
            else
            {
                Game.Backend.TriggerTitleDataRefresh();
            }
            ToBusy(TermDefines.CONNECTING); //Stop people from opening menu while we go through connection flow or fetch the new title data.
        }
        else
        {
            if(m_currentError == "GAME/DAILY_LB_ERROR_VERSION")
            {
                NativeUtils.LinkToStore();
            }
            if (m_currentError == "GAME/DAILY_OFFLINE")
            {
                LookBusyForASecond();
            }
            else
            {
                SetUpScreen();
            }
        }
    }

    /// <summary>
    /// Shows the loading panel for one second without changing m_state, then calls SetUpScreen
    /// through a delayed call.
    /// </summary>
    private void LookBusyForASecond()
    {
        HideAllPanels();

        m_loading.gameObject.SetActive(true);

        LeanTween.delayedCall(1.0f, SetupScreenFromDelay);

        Game.UI.ChallengeTitle.ShowWait();
    }

    private void SetupScreenFromDelay()
    {
        SetUpScreen();
    }

    /// <summary>
    /// Rebuilds the rows when the friend list loads, but only while the leaderboard is the panel on
    /// screen.
    /// </summary>
    private void OnFriendListLoaded()
    {
        if (m_state == StateType.LEADERBOARD)
        {
            FillOutLeaderboard(true);
        }
    }

    /// <summary>
    /// Every row whose player id matches gets the new picture. This includes the placeholder and
    /// no-score friend rows, because they carry real ids.
    /// </summary>
    private void OnFriendPicLoaded(string playerId, Texture2D pic)
    {
        if (m_leaderboardEntries != null)
        {
            for (int i = 0; i < m_leaderboardEntries.Count; i++)
            {
                if (m_leaderboardEntries[i].PlayerId == playerId)
                {
                    m_leaderboardEntries[i].UpdateProfilePic(pic);
                }
            }
        }
    }

    /// <summary>
    /// Pulses the info button's parent, scaling it toward 1 over 0.3 s and back once, and enables
    /// the button with its pulse marker.
    /// </summary>
    internal void PulseGeneralInfo()
    {
        LeanTween.scale(m_generalInfoButton.transform.parent.gameObject, Vector3.one, 0.3f).setLoopPingPong(1).setEaseInOutSine();
        m_generalInfoButton.EnableButton();
        m_generalInfoPulse.SetActive(true);
    }

    /// <summary>
    /// The per-frame tick. It enforces the 30 s busy timeout, then every 60 s of recent activity
    /// either refreshes the board (Facebook player with a spawned player) or fetches challenge
    /// stats only (connected but not on Facebook).
    /// </summary>
    internal void UpdateLeaderboard()
    {
        if (m_state == StateType.BUSY)
        {
            m_timeInBusy += Time.deltaTime;
            // After 30 s in BUSY with no result, the screen switches to the generic leaderboard
            // error, which also takes it out of BUSY.
            if (m_timeInBusy > 30.0f)
            {
                ToError("GAME/DAILY_LB_ERROR");
            }
        }

        if (Game.Instance.GetTimeSinceLastTouch() < CHALLENGE_STATS_REFRESH_TIME * 2)
        {
            m_worldScoreRefreshTicker += Time.deltaTime;
            // The ticker keeps growing while the game state is not ready, so the refresh fires on
            // the first ready frame after 60 s.
            if (Game.State.IsReady && m_worldScoreRefreshTicker > CHALLENGE_STATS_REFRESH_TIME)
            {
                m_worldScoreRefreshTicker = 0.0f;
                if (Game.Backend.IsLoggedInAndOnFacebook() && Game.Player != null)
                {
                    RefreshLeaderBoard();
                }
                else if (Game.Backend.IsConnected())
                {
                    Game.Backend.FetchChallengeStats();
                }
            }
        }
    }

    public void ResetLeaderboardScroller()
    {
        // In a ScrollRect, a vertical normalized position of 1 is the top of the content.
        m_entriesScroller.verticalNormalizedPosition = 1f;
    }

    /// <summary>
    /// Dropping the board makes the next SetUpScreen create one for the new primary game services.
    /// </summary>
    public void OnPrimaryGameServicesChange()
    {
        m_friendScores = null;
    }

    /// <summary>
    /// Handles the final result of a refresh. It does nothing unless AllowStateChange passes, so
    /// panels the player must close are not replaced. Any result other than LOADING hides the
    /// loading panel.
    /// </summary>
    private void OnLeaderboardLoadstateChanged(LeaderboardBase.LoadResult result)
    {
        if (AllowStateChange())
        {
            if (result != LeaderboardBase.LoadResult.LOADING)
            {
                if (m_loading.NotNull())
                {
                    m_loading.gameObject.SetActive(false);
                }
            }

            switch (result)
            {
                case LeaderboardBase.LoadResult.NONE:
                    {
                        break;
                    }

                case LeaderboardBase.LoadResult.LOADED:
                    {
                        // A fresh load updates the best score from the board and then fetches
                        // friend requests and challenge stats. Those answers come back through
                        // OnGotFacebookRequests and OnChallengeStatsUpdated.
                        Game.DailyChallengeManager.UpdateBestScoreFromLeaderboard(m_friendScores);
                        Game.Backend.FetchFacebookRequests();
                        Game.Backend.FetchChallengeStats();

                        ToLeaderboard();
                        break;
                    }

                case LeaderboardBase.LoadResult.LOADED_CACHED:
                    {
                        ToLeaderboard();
                        break;
                    }

                case LeaderboardBase.LoadResult.EMPTY:
                    {
                        Game.Backend.FetchChallengeStats();
                        ToLeaderboard();
                        break;
                    }

                case LeaderboardBase.LoadResult.FAILED:
                    {
                        ToError("GAME/DAILY_LB_ERROR");
                        break;
                    }

                // An offline result still shows the leaderboard with whatever rows the board
                // holds, unlike the offline error in RefreshLeaderBoard.
                case LeaderboardBase.LoadResult.OFFLINE:
                    {
                        ToLeaderboard();
                        break;
                    }

                case LeaderboardBase.LoadResult.UNAUTHORISED:
                    {
                        ToError("GAME/DAILY_LB_ERROR");
                        break;
                    }
                default:
                    {
                        Debug.LogError("RefreshLeaderBoard Unexpected Result " + result);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// New stats always go to the general info panel. The visible UI is then refreshed only when
    /// the game state is ready and a player exists: the leaderboard is rebuilt, or the open world
    /// or general info panel is set up again.
    /// </summary>
    private void OnChallengeStatsUpdated()
    {
        m_generalInfo.UpdateStats();

        // Update UI if something is being displayed
        if (Game.State.IsReady && Game.Player != null)
        {
            if (m_state == StateType.LEADERBOARD)
            {
                ToLeaderboard();
            }
            else if (m_worldInfo.gameObject.activeSelf)
            {
                m_worldInfo.SetUpPanel();
            }
            else if (m_generalInfo.gameObject.activeSelf)
            {
                m_generalInfo.SetUpPanel();
            }
        }
    }

    /// <summary>
    /// A challenge error re-runs SetUpScreen so its else-if chain can pick the right error panel.
    /// It is skipped while the panel is inactive or showing a state AllowStateChange protects.
    /// </summary>
    private void OnChallengeError()
    {
        if (gameObject.activeInHierarchy)
        {
            if (AllowStateChange())
            {
                SetUpScreen();
            }
        }
    }
}

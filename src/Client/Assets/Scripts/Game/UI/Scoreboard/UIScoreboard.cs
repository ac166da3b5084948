/*
 * Runs the in-run scoreboard markers: a pool of ten friend records, the player's own best record,
 * a climbing distance marker, and world-average and friend markers for daily mode. Init builds the
 * pool by cloning the friend template nine times. InitSessionNormal, which also reruns when scores
 * update outside play, deals leaderboard rows round-robin across the pool, with heights nudged
 * apart by MIN_SPACING. Each frame in normal mode, records that scroll below the camera are
 * recycled to their next queued row, passed scores trigger sounds, particles and a Scoreboard
 * callback, and in-use records are shown or hidden by camera bounds. Daily mode instead moves one
 * marker by interpolating over the target time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using static GameServices;

public class UIScoreboard : MonoBehaviour
{
    [SerializeField] private UIScoreboardRecord m_myScore = null;
    [SerializeField] private UIScoreboardRecord m_friendScore = null;
    [SerializeField] private UIScoreboardRecord m_distanceMarker = null;
    [SerializeField] private GameObject m_worldAverageMarker = null;
    [SerializeField] private GameObject m_friendMarker = null;
    [SerializeField] private RawImage m_friendMarkerPic = null;
    [SerializeField] private string m_soundBeatFriendNew = "uiNewPrizes";
    [SerializeField] private string m_soundBeatSelf = "uiNewBest";
    [SerializeField] private string m_beatSelfParticle = null;
    [SerializeField] private string m_beatFriendParticle = null;

    /// <summary>
    /// Row k goes to record k mod 10, so each record queues every tenth row in the order
    /// GetNextScore yields them.
    /// </summary>
    private const int NUM_FRIEND_SCORES = 10;
    public const int DISTANCE_MARKER_INTERVAL = 50;

    private float m_approxChallengeDistance = 0;
    private float m_exactChallengeDistance = 0;
    private int m_targetTime = 0;
    private List<UIScoreboardRecord> m_friendScores = new List<UIScoreboardRecord>(NUM_FRIEND_SCORES); 
    private int m_indexBottom = 0;
    private int m_indexLowestUnPassed = 0;
    private bool m_beatenMyBest = false;
    private bool m_markerMoving = false;
    private Scoreboard m_scoreboard;

    /// <summary>
    /// Friend rows scoring below 30 are skipped entirely.
    /// </summary>
    private const int MIN_SCORE_FOR_LEADERBOARD = 30;

    private const float MIN_SPACING = 0.8f;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Init(Scoreboard scoreb)
    {
        gameObject.SetActive(true);
        m_scoreboard = scoreb;
        m_myScore.SetInUse(false);

        RectTransform rt = GetComponent<RectTransform>();

        // Nine clones plus the template itself give NUM_FRIEND_SCORES records; the loops below
        // index all ten.
        for (int i = 0; i < NUM_FRIEND_SCORES - 1; i++)
        {
            UIScoreboardRecord sr = Instantiate<UIScoreboardRecord>(m_friendScore);
            sr.transform.SetParent(rt, true);
            m_friendScores.Add(sr);
            sr.SetInUse(false);
        }

        m_friendScores.Add(m_friendScore);
        m_friendScore.SetInUse(false);

        m_distanceMarker.SetInUse(false);
        m_distanceMarker.SetAsDistanceMarker();
        m_scoreboard.OnScoresUpdated += OnScoresUpdated;

        // The board is left hidden after Init until Show is called.
        Hide();
    }

    internal void InitSessionLuckySling()
    {
        HideAllMarkers();
    } 

    public void InitSessionNormal()
    {
        m_friendMarker.SetActive(false);
        m_worldAverageMarker.SetActive(false);

        m_beatenMyBest = false;

        int i;
        for (i = 0; i < NUM_FRIEND_SCORES; i++)
        {
            m_friendScores[i].InitSession(m_scoreboard.GetMyBest());
        }

        m_distanceMarker.InitSession(m_scoreboard.GetMyBest());

        // Called before the GetNextScore loop reads rows.
        m_scoreboard.InitSession();
        m_indexBottom = 0;
        m_indexLowestUnPassed = 0;
        GameServices.LeaderboardBase.GameServicesLeaderboardRow gameServicesLeaderboardRow = new GameServices.LeaderboardBase.GameServicesLeaderboardRow();

        int writeIndex = m_indexBottom;

        // Enforce first distance marker behind player
        // Enforce that distance marker heights are increasing
        int currPlayerScore = Game.Scoreboard.GetMyBest() + 1;
        // The player's own record starts one above their best; a best of 120 gives 121.
        float lastDistMarkerHeight = currPlayerScore;
        float lastTargetScoreHeight = 0;
        while (m_scoreboard.GetNextScore(ref gameServicesLeaderboardRow))
        {
            // Ignore low score friends
            int score = (int)gameServicesLeaderboardRow.Score;
            if (score < MIN_SCORE_FOR_LEADERBOARD) 
                continue;

            // Start of Min Dist movement
            float nearestDistMarkerHeight = (score / DISTANCE_MARKER_INTERVAL) * DISTANCE_MARKER_INTERVAL;

            // Enforce that distance marker never sits above a target score 
            if (nearestDistMarkerHeight >= lastTargetScoreHeight && nearestDistMarkerHeight < (lastTargetScoreHeight + MIN_SPACING))
            {
                lastTargetScoreHeight += MIN_SPACING;
            }

            // Enforce first distance marker behind player
            if (score >= lastDistMarkerHeight && lastDistMarkerHeight >= lastTargetScoreHeight && lastDistMarkerHeight < (lastTargetScoreHeight + MIN_SPACING))
            {
                lastDistMarkerHeight = lastTargetScoreHeight + MIN_SPACING;
                lastTargetScoreHeight = lastDistMarkerHeight;
            }

            // Calculate distance for UIScoreboardRecord
            float distanceMarkerHeight = ExtensionsFloat.ClampToFloor(score, lastTargetScoreHeight + MIN_SPACING);
            // The height is passed as the placement distance; only the first row given to each
            // record appears immediately.
            m_friendScores[writeIndex].PushRecord(gameServicesLeaderboardRow, distanceMarkerHeight);
            lastTargetScoreHeight = distanceMarkerHeight;

            writeIndex++;
            if (writeIndex >= NUM_FRIEND_SCORES)
                writeIndex = 0;
        }

        // With no best, the own record stays hidden and is marked already beaten, so PassMyBest
        // never fires.
        if (m_scoreboard.GetMyBest() > 0)
        {
            m_myScore.InitSession(m_scoreboard.GetMyBest());
            string name = Game.GameServices.PlayerDisplayName;
            if (name.IsNullOrEmpty())
                name = StringTable.GetString("GAME/ME");

            Texture2D avatar = null;
            avatar = Game.GameServices.GetCurrentPlayerAvatar();
            // The row score is best+1, so SetUpNext's best >= score check fails and the record
            // starts in unbeaten colours until PassMyBest.
            m_myScore.PushRecord(new GameServices.LeaderboardBase.GameServicesLeaderboardRow(0, name, name, currPlayerScore, avatar), lastDistMarkerHeight);
        }
        else
        {
            m_myScore.SetInUse(false);
            m_beatenMyBest = true;
        }
    }

    /// <summary>
    /// UpdateDailyMode interpolates toward this value until SetExactChallengeDistance supplies a
    /// positive height.
    /// </summary>
    internal void SetApproximateChallengeDistance(int dist)
    {
        m_approxChallengeDistance = dist + 10; // hack to make sure we don't think it finishes early
    }

    /// <summary>
    /// Stores the marker's current height and session time in milliseconds, so the remaining
    /// interpolation starts from where the marker is now.
    /// </summary>
    internal void SetExactChallengeDistance(float height)
    {
        m_exactChallengeDistance = height;
        m_exactStartHeight = m_worldAverageMarker.transform.position.y;
        m_elapsedMarkerTime = Game.State.SessionTime * 1000f;
    }

    float m_exactStartHeight;
    float m_elapsedMarkerTime;

    /// <summary>
    /// The start position is 2 units below the challenge start node, and the exact distance is
    /// reset to 0 so the approximate branch runs first.
    /// </summary>
    internal void InitSessionDaily()
    {
        HideAllMarkers();

        m_marketStartPos = Game.Level.GetChallengeStartNode().transform.position;
        m_marketStartPos.y -= 2;

        m_markerMoving = false;
        m_exactChallengeDistance = 0;
    }

    void HideAllMarkers()
    {
        m_worldAverageMarker.SetActive(false);
        m_friendMarker.SetActive(false);

        for (int i = 0; i < NUM_FRIEND_SCORES; i++)
        {
            m_friendScores[i].SetInUse(false);
        }

        m_myScore.SetInUse(false);
        m_distanceMarker.SetInUse(false);
    }

    /// <summary>
    /// The world-average marker runs only on an already completed challenge whose positive world
    /// score is not yet beaten; that score is used as the target time in milliseconds.
    /// </summary>
    public void StartDailyMode()
    {
        if (Game.DailyChallengeManager.IsCompleted() && !Game.DailyChallengeManager.HasBeatenWorldScore && Game.DailyChallengeManager.GetCurrentWorldScore() > 0)
        {
            m_worldAverageMarker.SetActive(true);
            m_targetTime = Game.DailyChallengeManager.GetCurrentWorldScore();
            m_markerMoving = true;
        }
    }

    Vector3 m_marketStartPos;

    /// <summary>
    /// x and z stay at zero. Mathf.Lerp clamps t to [0, 1], so with a target of 60000 ms the marker
    /// is halfway at 30000 ms and holds at the end point after 60000 ms.
    /// </summary>
    private void UpdateDailyMode()
    {
        if (Game.State.IsPlaying && m_markerMoving)
        {
            if (m_worldAverageMarker.activeSelf || m_friendMarker.activeSelf)
            {                
                Vector3 newPos = Vector3.zero;

                float time = Game.State.SessionTime * 1000;

                if (m_exactChallengeDistance <= 0)
                {                    
                    newPos.y = Mathf.Lerp(m_marketStartPos.y, m_approxChallengeDistance, (time) / m_targetTime);
                }
                else
                {
                    float timeSpan = time - m_elapsedMarkerTime;
                    float lastTimeSpan = m_targetTime - m_elapsedMarkerTime;

                    // A non-positive span means the exact distance arrived at or after the target
                    // time, so the marker snaps to it.
                    if(lastTimeSpan > 0)
                        newPos.y = Mathf.Lerp(m_exactStartHeight, m_exactChallengeDistance, timeSpan / lastTimeSpan);
                    else
                        newPos.y = m_exactChallengeDistance;
                }

                // When both markers are active, only the world-average marker moves.
                if (m_worldAverageMarker.activeSelf)
                    m_worldAverageMarker.transform.position = newPos;
                else
                    m_friendMarker.transform.position = newPos;
            }
        }
    }

    void Update()
    {
        if (Game.State.NormalMode)
        {
            UpdateNormalMode();
        }
        else
        {
            UpdateDailyMode();
        }
    }

    /// <summary>
    /// At most one record is recycled and one passed per frame; recycling happens 10 units below
    /// the camera's southern bound.
    /// </summary>
    private void UpdateNormalMode()
    {
        UIScoreboardRecord scoreUnder = m_friendScores[m_indexBottom];

        // Swap In Scores
        if (scoreUnder.IsActive() && scoreUnder.GetPos() <= (Game.Camera.BoundSouth - 10))
        {
            scoreUnder.SetUpNext();

            m_indexBottom++;
            if (m_indexBottom >= NUM_FRIEND_SCORES)
            {
                m_indexBottom = 0;
            }
        }

        // Swap Distance Marker
        if (m_distanceMarker.IsActive() && m_distanceMarker.GetPos() <= (Game.Camera.BoundSouth - 10))
        {
            m_distanceMarker.SetUpNext();
        }

        UIScoreboardRecord unpassedScore = m_friendScores[m_indexLowestUnPassed];
        // Run distance is compared with the lowest unpassed record's score, and the index then
        // wraps around the pool.
        if (unpassedScore.IsActive() && Game.State.Score.Distance > unpassedScore.GetScore())
        {
            OnPassFriendScore(unpassedScore);

            m_indexLowestUnPassed++;

            if (m_indexLowestUnPassed >= NUM_FRIEND_SCORES)
            {
                m_indexLowestUnPassed = 0;
            }
        }

        // Passed own mark!
        if (!m_beatenMyBest && Game.State.Score.Distance > m_scoreboard.GetMyBest() && m_scoreboard.GetMyBest() != 0)
        {
            PassMyBest();
        }

        // InUse, not IsActive, decides which records to cull, so records hidden here can reappear
        // when they come back into bounds.
        for (int i = 0; i < m_friendScores.Count; i++)
        {
            if (m_friendScores[i].InUse)
            {
                m_friendScores[i].gameObject.SetActive(Game.Camera.InBoundsPadded2DVertical(m_friendScores[i].transform.position.y, 0.8f));
            }
        }

        if (m_myScore.InUse)
        {
            m_myScore.gameObject.SetActive(Game.Camera.InBoundsPadded2DVertical(m_myScore.transform.position.y, 0.8f));
        }
    }

    private void PassMyBest()
    {
        m_beatenMyBest = true;
        Sound.Play(m_soundBeatSelf);
        m_myScore.SetBeaten(true, true);
        Game.Entities.SpawnParticle(m_beatSelfParticle, m_myScore.transform.position);
    }

    /// <summary>
    /// Only friends scoring above the player's best get the sound, particle and Scoreboard
    /// callback; lower ones still advance the unpassed index in the caller.
    /// </summary>
    private void OnPassFriendScore(UIScoreboardRecord unpassed)
    {
        if (unpassed.GetScore() > m_scoreboard.GetMyBest())
        {
            Sound.Play(m_soundBeatFriendNew);

            unpassed.SetBeaten(true, true);
            Game.Entities.SpawnParticle(m_beatFriendParticle, unpassed.transform.position);

            m_scoreboard.OnPassedFriend(unpassed.GetPlayerId(), unpassed.GetPlayerDisplayName());
        }
    }

    /// <summary>
    /// Score updates that arrive during play are ignored rather than rebuilding the board mid-run.
    /// </summary>
    private void OnScoresUpdated()
    {
        if (!Game.State.IsPlaying)
        {
            InitSessionNormal();
        }
    }
}

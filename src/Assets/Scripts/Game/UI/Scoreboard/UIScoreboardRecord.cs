/*
 * Shows a world-space scoreboard marker that works through a queue of leaderboard rows, showing
 * one row at a time at a height taken from that row's distance. InitSession empties the queue and
 * sets the index to -1. PushRecord appends rows and shows the first one at once, and SetUpNext
 * moves on to the next queued row, hiding the record when the queue runs out. In distance-marker
 * mode the record instead keeps one row, and each SetUpNext raises that row's value by
 * UIScoreboard.DISTANCE_MARKER_INTERVAL and moves the record to the new height. SetBeaten colours
 * the text and backing from whether the player's best reaches the row's score.
 */
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;
using UnityEngine.UI;
using static GameServices;

public class UIScoreboardRecord : MonoBehaviour
{
    [SerializeField] private Color m_colorBackingBeaten = new Color(0/255f, 111/255f, 56/255f, 161/255f);
    [SerializeField] private Color m_colorTextBeaten = new Color(207/255f, 216/255F, 124/255f, 161/255f);
    [SerializeField] private Color m_colorTextUnBeaten = new Color(255/255f, 255/255f, 255/255f, 161/255f);
    [SerializeField] private Color m_colorBackingUnBeaten = new Color(255/255f, 0/255f, 0/255f, 161/255f);
    [SerializeField] private RawImage m_profilePic = null;
    [SerializeField] private GameObject m_coinsIcon = null;
    [SerializeField] private RectTransform m_flash = null;
    [SerializeField] private Text m_text = null;
    [SerializeField] private Image m_backing = null;
    /// <summary>
    /// Not serialized, so the Inspector cannot set it; it becomes true only through
    /// SetAsDistanceMarker.
    /// </summary>
    [NonSerialized] private bool m_isDistanceMarker = false;

    /// <summary>
    /// Mirrors the last SetInUse call. UIScoreboard also toggles the GameObject for camera culling,
    /// so InUse can be true while IsActive is false.
    /// </summary>
    public bool InUse { get { return m_inUse; } }
    public bool Beaten
    {
        get
        {
            return m_beaten;
        }
    }

    /// <summary>
    /// Beaten takes colours from the current theme's distance-marker colour types and hides the
    /// coin icon; unbeaten uses the serialized unbeaten colours and shows the icon. Effects only
    /// apply on the beaten branch.
    /// </summary>
    public void SetBeaten(bool beaten, bool effects = false)
    {
        if (beaten)
        {
            m_text.color = Game.Inventory.CurrentTheme.GetColor(ThemeTemplate.ColorType.DISTANCE_MARKER_TEXT);
            if (m_backing != null)
            { 
                m_backing.color = Game.Inventory.CurrentTheme.GetColor(ThemeTemplate.ColorType.DISTANCE_MARKER);
            }

            if (m_coinsIcon != null)
                m_coinsIcon.SetActive(false);

            if (effects)
            {
                ShowFlash();
                // The flash fades from alpha 1 to 0 over 0.4 seconds, then HideFlash deactivates
                // it. setRecursive(false) limits the fade to the flash object itself.
                LeanTween.alpha(m_flash, 0, 0.4f).setFrom(1).setOnComplete(HideFlash).setRecursive(false);
            }
        }
        else
        {
            m_text.color = m_colorTextUnBeaten;
            if (m_backing != null)
            { 
                m_backing.color = m_colorBackingUnBeaten;
            }

            if (m_coinsIcon != null)
                m_coinsIcon.SetActive(true);
        }

        m_beaten = beaten;
    }

    /// <summary>
    /// These getters read m_scoreIndex directly, so they need a current row. After InitSession the
    /// index is -1 until a row is pushed, and after the queue is exhausted it equals the count;
    /// UIScoreboard checks IsActive before calling.
    /// </summary>
    public int GetScore()
    {
        return m_scores[m_scoreIndex].Score;
    }

    public string GetPlayerId()
    {
        return m_scores[m_scoreIndex].PlayerId;
    }

    public string GetPlayerDisplayName()
    {
        return m_scores[m_scoreIndex].PlayerDisplayName;
    }

    void Awake()
    {
    }

    /// <summary>
    /// For a distance marker, the seeded zero-score row is shown at once through PushRecord.
    /// SetUpNext shifts it up by the interval, so the marker first appears at 50, then 100, 150 and
    /// so on.
    /// </summary>
    public void InitSession(int myBest)
    {
        m_myBest = myBest;
        m_scores.Clear();
        // -1 marks that no row has been shown yet; PushRecord uses it to show the first row
        // immediately, and the normal-mode increment in SetUpNext then lands on 0.
        m_scoreIndex = -1;
        SetInUse(false);

        if (m_isDistanceMarker)
            PushRecord(new GameServices.LeaderboardBase.GameServicesLeaderboardRow(0, string.Empty, string.Empty, 0, null), 0);
    }

    /// <summary>
    /// Added only to normal rows' heights, never to the distance marker.
    /// </summary>
    float m_offsetFudge = 1.0f;

    /// <summary>
    /// World-space y, which UIScoreboard compares with the camera's southern bound to decide when
    /// to recycle this record.
    /// </summary>
    public float GetPos()
    {
        return transform.position.y;
    }

    public void PushRecord(GameServices.LeaderboardBase.GameServicesLeaderboardRow rec, float dist)
    {
        // Only the first push onto an idle record displays anything; later rows wait in the queue
        // until SetUpNext reaches them.
        m_scores.Add(new ScoreRec(rec, dist));
        if (m_scoreIndex == -1)
        {
            SetUpNext();
        }
    }

    public void SetUpNext()
    {
        if (m_isDistanceMarker)
        {
            m_scoreIndex = 0;

            ScoreRec score = m_scores[m_scoreIndex];
            // The shift changes the single stored ScoreRec in place, so repeated calls keep
            // climbing by the interval.
            score.DistanceMarkShiftUp();

            transform.SetLocalScale(1.0f);
            transform.SetAbsolutePosY(score.m_distance);
            m_text.text = m_scores[m_scoreIndex].Text;

            SetInUse(true);
        }
        else
        {
            m_scoreIndex++;
            if (m_scoreIndex < m_scores.Count)
            {
                ScoreRec score = m_scores[m_scoreIndex];
                transform.SetLocalScale(1.0f);
                transform.SetAbsolutePosY(score.m_distance + m_offsetFudge);
                
                m_text.text = m_scores[m_scoreIndex].Text;
                if (m_profilePic.NotNull())
                {
                    if (m_scores[m_scoreIndex].PlayerAvatar.NotNull())
                    {
                        m_profilePic.texture = m_scores[m_scoreIndex].PlayerAvatar;
                        m_profilePic.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_profilePic.gameObject.SetActive(false);
                    }
                }

                // Beaten when the player's best is at least the row score; for example, a best of
                // 120 against a row of 120 counts as beaten.
                SetBeaten(m_myBest >= score.Score);
                SetInUse(true);
            }
            else
            {
                // The index stays past the end, so the record stays hidden until the next
                // InitSession.
                SetInUse(false);
            }
        }       
    }

    public void SetInUse(bool enabled)
    {        
        gameObject.SetActive(enabled);
        m_inUse = enabled;
    }

    public bool IsActive()
    {
        return this.gameObject.activeSelf;
    }

    /// <summary>
    /// Pairs a leaderboard row with its placement height and a prebuilt label.
    /// </summary>
    private class ScoreRec
    {
        public ScoreRec(GameServices.LeaderboardBase.GameServicesLeaderboardRow record, float distance)
        {
            m_record = record;
            m_distance = distance;
            // SetText uses this capacity of 64 to decide how often a name is repeated.
            m_text = new StringBuilder(64);

            if (record.PlayerName.NotNullOrEmpty())
            {
                SetText(record.PlayerName, true);
            }
            else
            {
                // Rows with an empty name, such as the distance marker's seed row, get a blank
                // label.
                m_text.Clear();
            }
        }

        public string Text
        {
            get
            {
                return m_text.ToString();
            }
        }

        public void SetText(string text, bool repeating)
        {
            m_text.Clear();

            if (text.NotNullOrEmpty())
            {
                m_text.Append(text);

                // For the name "Sam": 64/3 = 21, minus 1 gives 20 repeats of two spaces plus the
                // name, so the label is 103 characters. Names of 33 or more characters give a
                // count of 0 or -1, and the name appears once.
                int repeatCount = repeating ? ((m_text.Capacity / text.Length) - 1) : 0;

                for (int i = 0; i < repeatCount; i++)
                {
                    m_text.Append(' ');
                    m_text.Append(' ');
                    m_text.Append(text);
                }
            }
        }

        public int Score
        {
            get
            {
                return (int)m_record.Score;
            }
        }

        public string PlayerId
        {
            get
            {
                return m_record.PlayerId;
            }
        }

        public string PlayerDisplayName
        {
            get
            {
                return m_record.PlayerName;
            }
        }

        public Texture PlayerAvatar
        {
            get
            {
                return m_record.Avatar;
            }
        }

        private StringBuilder m_text;
        public float m_distance;
        private GameServices.LeaderboardBase.GameServicesLeaderboardRow m_record;

        internal void DistanceMarkShiftUp()
        {
            // A row at 100 becomes 150.
            int score = Score + UIScoreboard.DISTANCE_MARKER_INTERVAL;
            string text = score.ToString();
            m_record = new GameServices.LeaderboardBase.GameServicesLeaderboardRow(0, string.Empty, text, score, null);
            // The height is set from the raised score, so the marker sits at the value its label
            // shows.
            m_distance = Score;
            SetText(text, false);
        }
    }

    bool m_beaten = false;
    bool m_inUse = false;
    int m_scoreIndex = 0;
    List<ScoreRec> m_scores = new List<ScoreRec>(20);
    int m_myBest = 0;

    /// <summary>
    /// UIScoreboard calls this in Init, before any InitSession, so that InitSession seeds the
    /// marker row.
    /// </summary>
    internal void SetAsDistanceMarker()
    {
        m_isDistanceMarker = true;
    }

    void HideFlash()
    {
        m_flash.gameObject.SetActive(false);
    }

    void ShowFlash()
    {
        m_flash.gameObject.SetActive(true);
    }
}

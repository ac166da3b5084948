/*
 * Init runs once to set up both score counters, and InitSession runs at each run's start: it
 * zeroes the distance, shows the coins already held for the session, and picks which panels show
 * from the live events' state. While the game is playing, Update pushes the current distance and
 * session coins into the counters every frame. The other methods let the game toggle single pieces
 * mid-run. The free revive banner hides itself after a fixed delay.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The normal run's HUD: the distance reached and the coins collected this session, the pause button,
/// the live event's quest counters and the head start / revive banners.
/// </summary>
public class UIInGame : UIScreen
{
    /// <summary>
    /// Seconds the free revive banner stays up before DoFreeRevive's delayed call hides it.
    /// </summary>
    private const float FREE_REVIVE_SHOW_TIME = 2.0f;

    [SerializeField] private GameObject m_scorePanel;
    [SerializeField] private UIScore m_distance;
    [SerializeField] private UIScore m_coins;
    [SerializeField] private GameObject m_pauseButton;
    [SerializeField] private GameObject m_collectableCounter;
    [SerializeField] private Text m_collectableCount;
    [SerializeField] private Image m_collectableIcon;
    [SerializeField] private GameObject m_distanceCounter;
    [SerializeField] private GameObject m_bonusSlingText;
    [SerializeField] private GameObject m_megaSling;
    [SerializeField] private GameObject m_freeRevive;

    public void Init()
    {
        m_distance.Init();
        m_coins.Init();
    }

    public void InitSession()
    {
        // The whole score panel is hidden while a frenzy live event runs.
        m_scorePanel.SetActive(!Game.LiveEvents.IsFrenzyActive());
        m_distance.SetScore(0, true);
        m_coins.SetScore(Game.Inventory.SessionCoins, true);
        m_pauseButton.SetActive(true);
        m_bonusSlingText.SetActive(false);
        m_megaSling.SetActive(false);
        m_freeRevive.SetActive(false);

        // The counter's text and icon are filled only when the counter shows.
        // UpdateCollectibleCount later replaces the text with a plain number and shows the counter
        // again.
        m_collectableCounter.SetActive(Game.LiveEvents.ShouldShowCollectibleCount());
        if (m_collectableCounter.activeSelf)
        {
            m_collectableCount.text = Game.LiveEvents.GetCollectibleCounterText();
            m_collectableIcon.sprite = Game.LiveEvents.GetCollectibleLogo();
        }
        m_distanceCounter.SetActive(Game.LiveEvents.ShouldShowDistanceCount());
    }

    private void Update()
    {
        // Outside the playing state the counters keep the last values they were given.
        if (Game.State.IsPlaying)
        {
            m_distance.SetScore(Game.State.Score.Distance);
            m_coins.SetScore(Game.Inventory.SessionCoins);
        }
    }

    public void HideEntireScorePanel()
    {
        m_scorePanel.SetActive(false);
    }

    public void ShowPauseButton()
    {
        m_pauseButton.SetActive(true);
    }

    public void HidePauseButton()
    {
        m_pauseButton.SetActive(false);
    }

    // the pause button's handler
    public void OnClickedPause()
    {
        Game.UI.ShowPauseScreen();
    }

    public void UpdateCollectibleCount(int count)
    {
        m_collectableCounter.SetActive(true);
        m_collectableCount.text = count.ToString();
    }

    public void HideCollectableCounter()
    {
        m_collectableCounter.SetActive(false);
    }

    public void HideDistanceCounter()
    {
        m_distanceCounter.SetActive(false);
    }

    public void ShowBonusSlingText(bool visible)
    {
        m_bonusSlingText.SetActive(visible);
    }

    public void ShowMegaSling(bool visible)
    {
        m_megaSling.SetActive(visible);
    }

    public void DoFreeRevive()
    {
        m_freeRevive.SetActive(true);
        // The delay runs on LeanTween's timer. Each call schedules its own hide.
        LeanTween.delayedCall(FREE_REVIVE_SHOW_TIME, HideFreeRevive);
    }

    private void HideFreeRevive()
    {
        m_freeRevive.SetActive(false);
    }
}

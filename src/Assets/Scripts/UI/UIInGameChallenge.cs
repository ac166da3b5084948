using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily challenge's HUD: the time the run has taken (UIScore in time format) and the lives left.
/// The results screen reads the last time shown from Score.
/// </summary>
public class UIInGameChallenge : UIScreen
{
    [SerializeField] private UIScore m_score;
    [SerializeField] private Image[] m_lives;
    [SerializeField] private Sprite m_heartFull;
    [SerializeField] private Sprite m_heartEmpty;

    public UIScore Score { get { return m_score; } }

    public override void Show()
    {
        base.Show();
        // Init runs on every Show, before the hearts are drawn. The lives are read only here, not
        // in Update.
        m_score.Init();
        UpdateLives();
    }

    private void Update()
    {
        if (Game.State.DailyChallengeMode && Game.State.IsPlaying)
        {
            m_score.SetScore(Game.State.GetState<GameStateDailyChallenge>().Score.Time);
        }
    }

    private void UpdateLives()
    {
        int numLives = Game.DailyChallengeManager.NumberOfLives;
        for (int i = 0; i < m_lives.Length; ++i)
        {
            // An image whose index is below NumberOfLives shows a full heart. For example, 3
            // images with 1 life gives one full heart and two empty ones. Lives beyond the array
            // are not drawn.
            m_lives[i].sprite = i < numLives ? m_heartFull : m_heartEmpty;
        }
    }
}

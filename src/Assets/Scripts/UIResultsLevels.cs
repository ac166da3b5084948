/*
 * Handles the results sequence for level mode. OnEnable hides the prize spinner and sets its scale
 * to zero. DoLevelCompleteReward shows the spinner, spins it and scales it in when a prize was
 * won; when no prize was won it goes straight to ShowOfferAndRetry.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResultsLevels : UIResults
{
    [SerializeField]
    private Text m_levelNumber;
    [SerializeField]
    private Text m_resultText;

    [SerializeField]
    private UIPrizeSpinner m_prizeSpinner;

    // Use this for initialization
    void Start()
    {

    }

    public override void OnEnable()
    {
        base.OnEnable();
        if (m_prizeSpinner != null)
        {
            m_prizeSpinner.gameObject.SetActive(false);
            m_prizeSpinner.transform.SetLocalScale(0);
        }

        if (m_resultText.NotNull())
        {
        }
    }

    protected override void OnCoinsTallied()
    {
    }

    private void DoLevelCompleteReward()
    {
        m_prizeSpinner.gameObject.SetActive(true);

        if (Game.Level.PrizeSpinner.GetWonPrize() != LevelPrizeSpinner.SpinnerPrizeTypes.NONE)
        {
            m_prizeSpinner.Spin(OnLevelCompleteRewardComplete);

            LeanTween.scale(m_prizeSpinner.gameObject, Vector3.one, 0.25f).setEase(LeanTweenType.easeOutBounce).setOnComplete(OnLevelCompleteRewardIn);
        }
        else
        {
            ShowOfferAndRetry();
        }
    }

    /// <summary>
    /// Adds the spin's coins to the session and counts them. The offer and retry panels start at
    /// once rather than after the count finishes.
    /// </summary>
    private void OnLevelCompleteRewardComplete(int coins)
    {
        Game.Inventory.AddSessionCoins(coins);
        m_coinsSession.SetTargetValue(Game.Inventory.SessionCoins);
        m_coinsSession.StartTally(Game.UI.CoinTallyProps);

        ShowOfferAndRetry();
    }

    private void OnLevelCompleteRewardIn()
    {
    }
}

/*
 * Continues the results sequence for endless mode once session coins are counted. If the run set a
 * new best, it celebrates it and adds the best bonus to session coins. Next, if a live-event coin
 * multiplier applies, it animates the multiplier and multiplies session coins. It then hands over
 * to ShowOfferAndRetry. Each step starts from a tween completion, a delayed call or a tally
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResultsEndless : UIResults
{
    [SerializeField]
    private Text m_newBestTitle;
    [SerializeField]
    protected Text m_newBestAmount;
    [SerializeField]
    private Text m_newBestIncrease;
    [SerializeField]
    private string m_newBestParticle;
    [SerializeField]
    private Text m_coinMultiplierText;    

    /// <summary>
    /// Shows the previous best and hides the bonus text. The multiplier label is activated at scale
    /// zero only under the same conditions CheckEventMultiplication tests: the modifier is active,
    /// coins are above zero, and the player has not revived or revive-after-death is active.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        m_newBestTitle.SetLocalisionTerm("GAME/BEST");
        m_newBestAmount.text = Game.Scoreboard.GetMyBestPrevious().ToString();
        m_newBestIncrease.gameObject.SetActive(false);

        if(Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.MULTIPLY_GAME_COINS) && Game.Inventory.SessionCoins > 0 && m_coinMultiplierText != null)
        {
            if (!Game.State.HasRevived || Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.REVIVE_AFTER_DEATH))
            { 
                m_coinMultiplierText.gameObject.SetActive(true);
                m_coinMultiplierText.gameObject.transform.SetLocalScale(0f);
            }
            else
            {
                m_coinMultiplierText.gameObject.SetActive(false);
            }
        }
        else if (m_coinMultiplierText != null)
        {
            m_coinMultiplierText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Waits 0.3s, then takes either the new-best branch or goes straight to the multiplier check.
    /// </summary>
    protected override void OnCoinsTallied()
    {
        //check new best first
        if (m_newBest != null && Game.Scoreboard.IsNewBest())
        {
            LeanTween.delayedCall(0.3f, DoNewBest);
        }
        else
        {
            LeanTween.delayedCall(0.3f, CheckEventMultiplication);
        }
    }
    
    /// <summary>
    /// Plays the prize sound, shows the new best with a particle burst and shrinks the badge from
    /// 1.5 to 1. DelayTally runs when that tween completes.
    /// </summary>
    private void DoNewBest()
    {        
        Sound.Play(m_soundNewBest);
        m_newBestTitle.SetLocalisionTerm("GAME/NEW_BEST");
        m_newBestAmount.text = Game.Scoreboard.GetMyBest().ToString();
        Game.Entities.SpawnParticle(m_newBestParticle, m_newBest.transform.position);

        LeanTween.scale(m_newBest.gameObject, Vector2.one, 0.5f).setFrom(new Vector2(1.5f, 1.5f)).setEase(LeanTweenType.easeOutBounce).setOnComplete(DelayTally);

        m_newBestIncrease.gameObject.SetActive(true);
        m_newBestIncrease.text = "+" + Game.Scoreboard.GetNewBestBonus().ToString();

        // The "+bonus" text rises 200 units over 2s and shrinks to nothing in the final 0.2s,
        // since its delay is 1.8s.
        float bonusPopTimer = 2f;
        m_newBestIncrease.gameObject.transform.SetLocalScale(1f);
        LeanTween.moveLocalY(m_newBestIncrease.gameObject, 200f, bonusPopTimer).setFrom(0f);
        LeanTween.scale(m_newBestIncrease.gameObject, Vector3.zero, 0.2f).setDelay(bonusPopTimer - 0.2f).setFrom(Vector3.one);
    }

    private void DelayTally()
    {
        LeanTween.delayedCall(0.3f, TallyNewBest);
    }

    /// <summary>
    /// The bonus is added and saved before the counter target is set, so the count includes it.
    /// </summary>
    private void TallyNewBest()
    {
        Game.Inventory.AddSessionCoins(Game.Scoreboard.GetNewBestBonus());
        Game.Inventory.SaveSessionCoins();
        m_coinsSession.SetTargetValue(Game.Inventory.SessionCoins);
        m_coinsSession.StartTally(Game.UI.CoinTallyProps, OnNewBestTallied);
    }

    private void OnNewBestTallied()
    {
        CheckEventMultiplication();
    }

    /// <summary>
    /// Animates the multiplier label when the conditions hold. If the label is missing, it logs an
    /// error and applies the multiplier without animation. In every other case it goes on to the
    /// offer and retry panels.
    /// </summary>
    private void CheckEventMultiplication()
    {
        float coinMultiplierCount;
        if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.MULTIPLY_GAME_COINS, out coinMultiplierCount) && Game.Inventory.SessionCoins > 0)
        {
            if (!Game.State.HasRevived || Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.REVIVE_AFTER_DEATH))
            {
                if (m_coinMultiplierText != null)
                {
                    // The int cast truncates, so a 1.5 multiplier displays as "x1".
                    m_coinMultiplierText.text = "x" + ((int)coinMultiplierCount);
               
                    LeanTween.alpha(m_coinMultiplierText.gameObject.GetComponent<RectTransform>(), 1.0f, 0.25f).setFrom(0f);
                    LeanTween.scale(m_coinMultiplierText.gameObject, new Vector3(1f, 1f, 1f), 0.5f).setFrom(new Vector3(0f, 0f, 0f)).setOnComplete(OnCoinMultiplierAnimationComplete).setEase(LeanTweenType.easeOutElastic);

                    Sound.Play("luckySlingWin");

                    Game.Entities.SpawnParticle(ParticleDefines.COIN_MULTIPLIER_BURST, m_coinMultiplierText.gameObject.transform.position + new Vector3(0.5f, 0, 0));
                    Game.Entities.SpawnParticle(ParticleDefines.NEW_EVENT_CONFETTI, m_coinMultiplierText.gameObject.transform.position + new Vector3(0.5f, 0, 0));
                }
                else
                {
                    Debug.LogError("CheckEventMultiplication m_coinMultiplierText missing!");
                    OnCoinMultiplierAnimationComplete();
                }
            }
            else
            {
                ShowOfferAndRetry();
            }
        }
        else
        {
            ShowOfferAndRetry();
        }
    }

    private void OnCoinMultiplierAnimationComplete()
    {
        // Multiplies and truncates, then adds the difference: 150 coins at x2 become 300, adding
        // 150; 101 coins at x1.5 give 151.5, truncated to 151, adding 50.
        int newSessionCoins = (int)(Game.Inventory.SessionCoins * Game.LiveEvents.GetModifierParam(LiveEventManager.EventDefinition.EventModifierType.MULTIPLY_GAME_COINS));

        Game.Inventory.AddSessionCoins(newSessionCoins - Game.Inventory.SessionCoins);
        Game.Inventory.SaveSessionCoins();
        m_coinsSession.SetTargetValue(Game.Inventory.SessionCoins);
        m_coinsSession.StartTally(Game.UI.CoinTallyProps, OnCoinMultiplierEventTallied);
    }

    private void OnCoinMultiplierEventTallied()
    {
        ShowOfferAndRetry();
    }
}

/*
 * Swaps the results screen between a frenzy summary and the normal panels.
 * SetupResultsPanelForFrenzy hides the share, photo, score and offer panels and shows the frenzy
 * panel, with an icon group and a localised count for the frenzy type. DisableFrenzyResultsPanel
 * restores those panels and marks the frenzy results as seen.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResultsFrenzy : MonoBehaviour
{
    [SerializeField]
    private GameObject m_shareButton;
    [SerializeField]
    private GameObject m_photoPanel;
    [SerializeField]
    private GameObject m_scorePanel;
    [SerializeField]
    private GameObject m_frenzyPanel;
    [SerializeField]
    private GameObject m_offerPanel;

    [SerializeField]
    private GameObject m_reviveIcons;
    [SerializeField]
    private GameObject m_boostIcons;
    [SerializeField]
    private GameObject m_coinIcons;
    [SerializeField]
    private Text m_frenzyAmountText;
    
    /// <summary>
    /// Zero scale lets the pop-in tween grow the text from nothing.
    /// </summary>
    private void ResetAnimations()
    {
        m_frenzyAmountText.gameObject.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
    }

    public void DisableFrenzyResultsPanel()
    {
        m_frenzyPanel.SetActive(false);
        m_shareButton.SetActive(true);
        m_photoPanel.SetActive(true);
        m_scorePanel.SetActive(true);
        m_offerPanel.SetActive(true);

        Game.LiveEvents.SetHasSeenFrenzyResultsScreen();
    }

	public void SetupResultsPanelForFrenzy()
    {
        ResetAnimations();

        m_shareButton.SetActive(false);
        m_photoPanel.SetActive(false);
        m_scorePanel.SetActive(false);
        m_offerPanel.SetActive(false);
        m_frenzyPanel.SetActive(true);

        m_frenzyAmountText.gameObject.SetActive(true);

        // Only the matching icon group is activated. Revives and boosts show the collectible
        // count, while coins show SessionCoins.
        if (Game.LiveEvents.GetFrenzyType() == LiveEventManager.EventDefinition.FrenzyType.REVIVES)
        {
            m_reviveIcons.SetActive(true);
            m_frenzyAmountText.text = string.Format(StringTable.Localise("GAME/EVENT_FRENZY_FINISHED_REVIVES"), Game.LiveEvents.GetNumFrenzyCollectible());
        }
        else if (Game.LiveEvents.GetFrenzyType() == LiveEventManager.EventDefinition.FrenzyType.BOOSTS)
        {
            m_boostIcons.SetActive(true);
            m_frenzyAmountText.text = string.Format(StringTable.Localise("GAME/EVENT_FRENZY_FINISHED_BOOSTS"), Game.LiveEvents.GetNumFrenzyCollectible());
        }
        else if (Game.LiveEvents.GetFrenzyType() == LiveEventManager.EventDefinition.FrenzyType.COINS)
        {
            m_coinIcons.SetActive(true);
            m_frenzyAmountText.text = string.Format(StringTable.Localise("GAME/EVENT_FRENZY_FINISHED_COINS"), Game.Inventory.SessionCoins);
        }

        // The amount pops in after 2s, and the sound plays at that same moment.
        LeanTween.scale(m_frenzyAmountText.gameObject, new Vector3(1f, 1f, 1f), 0.500f).setFrom(new Vector3(0f, 0f, 0f)).setEaseOutBounce().setDelay(2f);

        LeanTween.delayedCall(2.0f, PlayFrenzyIconSound);        
    }

    private void PlayFrenzyIconSound()
    {
        Sound.Play(SoundDefines.EVENT_QUEST_COMPLETE);
    }

    // Update is called once per frame
    void Update()
	{
	}
}

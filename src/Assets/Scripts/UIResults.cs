/*
 * Runs the results screen shown after a run. On enable it parks the panels off-screen, asks for a
 * screenshot and, after a fixed delay, fills in the photo and the coin counters before sliding the
 * score panel in. Subclasses implement OnCoinsTallied to continue once session coins finish
 * counting, and they call ShowOfferAndRetry to bring up the optional offer panel and then the
 * retry panel. Offer and rewarded-video completion events are subscribed in Awake, and their
 * handlers only act while the object is active in the hierarchy. Retry, offer acceptance and item
 * revive each move coins or disable buttons, and m_clickedRetry keeps the retry sequence to one
 * run per showing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public abstract class UIResults : UIScreen
{
    /// <summary>
    /// Delay in seconds between OnEnable and SetupScreen, which copies the screenshot render
    /// texture requested in OnEnable.
    /// </summary>
    public const float TIME_TILL_RESULTS_IN = 1.2f;

    /// <summary>
    /// Counter for coins earned this run; m_coinsBank below counts the banked total.
    /// </summary>
    [SerializeField]
    protected UITallyText m_coinsSession;
    [SerializeField]
    protected UITallyText m_coinsBank;
    [SerializeField]
    private RectTransform m_fader;
    [SerializeField]
    private RectTransform m_retryPanel;
    [SerializeField]
    private RectTransform m_scorePanel;
    [SerializeField]
    private RectTransform m_offerPanel;
    public RectTransform m_newBest;
    [SerializeField]
    private GameObject m_itemRevive;
    [SerializeField]
    private UIButton m_itemReviveButton;
    [SerializeField]
    private Text m_reviveCount;
    [SerializeField]
    private UIOffer m_offerButton;
    [SerializeField]
    protected UIButton m_shareButton;
    [SerializeField]
    private UIButton m_continueButton;
    [SerializeField]
    private RawImage m_displayImage;
    [SerializeField]
    private GameObject m_replayViewHint;
    [SerializeField]
    private Image m_reviveIcon;
    [SerializeField]
    private Sprite m_reviveIconEnabled;
    [SerializeField]
    private Sprite m_reviveIconDisabled;
    [SerializeField]
    private UIResultsFrenzy m_resultsFrenzyPanel;

    [SerializeField]
    protected string m_soundNewBest = "uiPachinkoPrize";
    [SerializeField]
    protected string m_soundRevive = "uiRevive";

    /// <summary>
    /// Rest positions read in Awake. Every slide-in tweens back to these and every slide-out is an
    /// offset from them, so they must be captured before any tween moves the panels.
    /// </summary>
    private Vector2 m_scorePanelInitialPos;
    private Vector2 m_retryPanelInitialPos;
    private Vector2 m_offerPanelInitialPos;

    /// <summary>
    /// Set when ShowOfferAndRetry starts and cleared on each OnEnable.
    /// </summary>
    private bool m_firstPanelFinished = false;
    /// <summary>
    /// Guards OnClickedRetry so its analytics, coin banking and tallies happen once per showing;
    /// SetupScreen clears it.
    /// </summary>
    private bool m_clickedRetry = false;

    /// <summary>
    /// Screenshot copy, allocated once at 512x512 RGB24 on first enable and reused for both the
    /// display image and sharing.
    /// </summary>
    private Texture2D m_image;

    protected StringBuilder m_newBestBuilder = new StringBuilder(8);

    private const float CONTINUE_BUTTON_REENABLE_TIMEOUT = 10f;
    private const float AD_AWARD_TIMEOUT = 35f;

    /// <summary>
    /// Duration in seconds of the offer and retry panel slide-ins.
    /// </summary>
    private float m_transitionTime = 0.5f;

    /// <summary>
    /// Subscribes once here rather than on each enable, so both event handlers check
    /// activeInHierarchy before touching the UI.
    /// </summary>
    private void Awake()
    {
        m_scorePanelInitialPos = m_scorePanel.anchoredPosition;
        m_retryPanelInitialPos = m_retryPanel.anchoredPosition;
        m_offerPanelInitialPos = m_offerPanel.anchoredPosition;

        // The offer panel stays hidden until ShowOfferAndRetry finds an offer to show.
        m_offerPanel.gameObject.SetActive(false);

        Game.Offers.OnOfferCompleted += OnOfferComplete;
        Game.AdManager.OnRewardedVideoComplete += OnAdComplete;
    }

    /// <summary>
    /// If frenzy results were pending, restores the normal panels and marks the frenzy results as
    /// seen, so the next showing uses the normal layout.
    /// </summary>
    public override void Hide()
    {
        if(Game.LiveEvents.IsFrenzyEventStarted() && !Game.LiveEvents.HasSeenFrenzyResultsScreen())
        {
            m_resultsFrenzyPanel.DisableFrenzyResultsPanel();
        }

        base.Hide();
    }

    public virtual void OnEnable()
    {
        m_firstPanelFinished = false;

        m_fader.GetComponent<Image>().color = Color.clear;

        // Subtracting (0,-900) places the score panel 900 units above its rest position, e.g. rest
        // (0,0) becomes (0,900). The retry panel goes 400 below its rest position. TransitionIn
        // and ShowRetryPanel tween them back.
        m_scorePanel.anchoredPosition = m_scorePanelInitialPos - new Vector2(0f, -900f);
        m_retryPanel.anchoredPosition = m_retryPanelInitialPos - new Vector2(0f, 400f);

        if (m_image == null)
        {
            m_image = new Texture2D(512, 512, TextureFormat.RGB24, false);
        }

        // The render is shown and the screenshot requested now; SetupScreen reads
        // Game.UI.ScreenieRenderTex after TIME_TILL_RESULTS_IN.
        Game.UI.ResultsRender.Show();
        Game.UI.ResultsRender.TakeScreenie(OnScreenieTaken);

        // The auto-revive item appears only when at least one is held, with its count shown, e.g.
        // "3".
        int reviveCount = Game.Inventory.GetBonusCount(GameBonus.AUTO_REVIVE);
        if (reviveCount > 0)
        {
            m_itemRevive.SetActive(true);  
            m_reviveCount.text = reviveCount.ToString();
        }
        else
        {
            m_itemRevive.SetActive(false);           
        }

        if(m_replayViewHint != null)
        {
            m_replayViewHint.SetActive(false);
        }

        //setup anim for tally
        LeanTween.delayedCall(TIME_TILL_RESULTS_IN, SetupScreen);
    }

    private void OnScreenieTaken(RenderTexture renderTex)
    {
    
    }

    /// <summary>
    /// Order matters here: the photo is copied first, then the counters read inventory values
    /// before SaveSessionCoins changes anything, then buttons are set up before the panels slide
    /// in.
    /// </summary>
    private void SetupScreen()
    {
        // Copies the render texture into m_image; Apply uploads the new pixels so the RawImage
        // shows them.
        NativeUtils.RenderTexToTex(Game.UI.ScreenieRenderTex, ref m_image);
        if (m_image.NotNull())
        {
            m_image.Apply();
            m_displayImage.texture = m_image;
        }

        m_coinsSession.SetTargetValue(Game.Inventory.SessionCoins, 0); //NOTE! Must happen BEFORE we save session coins!
        Game.Inventory.SaveSessionCoins();

        // The bank target adds this run's coins to the banked total, with TotalCoins as the second
        // argument, e.g. 1000 banked plus 150 earned gives 1150.
        m_coinsBank.SetTargetValue(Game.Inventory.TotalCoins + Game.Inventory.SessionCoins, Game.Inventory.TotalCoins);

        m_continueButton.ButtonEnabled = true;

        SetUpPhotoShareButton(Game.Instance.AndroidAllowSharing());

        m_clickedRetry = false;

        SetupReviveButton();

        // When frenzy results are pending, the revive item is hidden and the frenzy panel replaces
        // the normal panels; otherwise the share button is shown and enabled.
        if(Game.LiveEvents.IsFrenzyEventStarted() && !Game.LiveEvents.HasSeenFrenzyResultsScreen())
        {
            m_itemRevive.SetActive(false); //Not available during frenzy event
            m_resultsFrenzyPanel.SetupResultsPanelForFrenzy();
        }
        else
        {
            m_shareButton.gameObject.SetActive(true);
            m_shareButton.EnableButton();
        }

        TransitionIn();
    }

    /// <summary>
    /// Revive is offered only if the player has not already revived this run.
    /// </summary>
    private void SetupReviveButton()
    {
        if (Game.State.HasRevived)
        {
            DisableReviveButton();
        }
        else
        {
            EnableReviveButton();
        }
    }

    /// <summary>
    /// Enables the button and switches to the enabled sprite when an icon is assigned.
    /// </summary>
    private void EnableReviveButton()
    {
        m_itemReviveButton.ButtonEnabled = true;

        if (m_reviveIcon != null)
        {
            m_reviveIcon.sprite = m_reviveIconEnabled;
        }
    }

    /// <summary>
    /// Mirror of EnableReviveButton; the icon swap is skipped when no icon is assigned.
    /// </summary>
    private void DisableReviveButton()
    {
        m_itemReviveButton.ButtonEnabled = false;

        if (m_reviveIcon != null)
        {
            m_reviveIcon.sprite = m_reviveIconDisabled;
        }
    }

    /// <summary>
    /// Toggles the share button's parent, so the whole container hides. While a frenzy is active or
    /// over, the current visibility is left as it is.
    /// </summary>
    private void SetUpPhotoShareButton(bool show)
    {
        //Hide the button in frenzy events & after
        if(!Game.LiveEvents.IsFrenzyActive() && !Game.LiveEvents.IsFrenzyOver())
        {
            m_shareButton.transform.parent.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Hides the screenshot render if it still exists and detaches the texture from the display
    /// image.
    /// </summary>
    public virtual void OnDisable()
    {
        if(Game.UI.ResultsRender != null)
        {
            Game.UI.ResultsRender.Hide();
        }
        m_displayImage.texture = null;
    }

    /// <summary>
    /// The fader goes to 40% alpha over 0.1s and the score panel springs back to rest. The coin
    /// sequence starts at once rather than after the tween.
    /// </summary>
    private void TransitionIn()
    {
        LeanTween.alpha(m_fader, 0.4f, 0.1f).setRecursive(false);
        LeanTween.move(m_scorePanel, m_scorePanelInitialPos, 0.75f).setEase(LeanTweenType.easeOutElastic);
        Game.UI.PlayWhooshSound();
        OnScoreIn();
    }

    /// <summary>
    /// Fades out and lifts the score and offer panels 1200 units above rest. Hide runs when the
    /// score panel tween completes, and the buttons are disabled so nothing can be pressed during
    /// the exit.
    /// </summary>
    public void TransitionOut()
    {
        LeanTween.alpha(m_fader, 0f, 0.5f).setRecursive(false);

        LeanTween.move(m_scorePanel, m_scorePanelInitialPos - new Vector2(0f, -1200f), 0.5f).setEase(LeanTweenType.easeInExpo).setOnComplete(Hide);
        LeanTween.move(m_offerPanel, m_offerPanelInitialPos - new Vector2(0f, -1200f), 0.5f).setEase(LeanTweenType.easeInExpo);
        LeanTween.delayedCall(0.2f, Game.UI.PlayWhooshOutSound);

        m_shareButton.DisableButton();
        m_continueButton.DisableButton();
        DisableReviveButton();
		
    }

    /// <summary>
    /// Counts coins after 0.2s if the counter has anything to count; otherwise it moves straight on
    /// to OnCoinsTallied.
    /// </summary>
    private void OnScoreIn()
    {
        if(m_coinsSession.NeedsToTally())
        {
            LeanTween.delayedCall(0.2f, TallyCoins);
        }
        else
        {
            OnCoinsTallied();
        }
    }

    /// <summary>
    /// Called once the session coin count is finished or was not needed; the subclass continues the
    /// sequence from here.
    /// </summary>
    protected abstract void OnCoinsTallied();

    private void TallyCoins()
    {
        //run tally routine
        m_coinsSession.StartTally(Game.UI.CoinTallyProps, OnCoinsTallied);
    }

    /// <summary>
    /// Selects the end-of-session offer. If there is one and no frenzy results are pending, the
    /// offer panel bounces in from 900 below and the retry panel follows 0.6s later. Otherwise only
    /// the retry panel comes in and the offer panel stays hidden.
    /// </summary>
    protected void ShowOfferAndRetry()
    {
        m_firstPanelFinished = true;
        //select offer here
        Game.Offers.SelectOfferEndSession();

        // The `as` cast passed to SetupButton yields null when the offer is not an
        // OfferManager.Offer.
        OfferManager.OfferBase tempOffer = Game.Offers.GetCurrentOffer();        

        if (Game.Offers.GetCurrentOffer() != null)
        {
            //Check if frenzy
            if (Game.LiveEvents.IsFrenzyEventStarted() && !Game.LiveEvents.HasSeenFrenzyResultsScreen())
            {
                ShowRetryPanel();//Bring the retry panel up in frenzy without offer buttons
                m_offerPanel.gameObject.SetActive(false);
                return;
            }

            m_offerButton.EnableButton(true);
            m_offerButton.SetupButton(tempOffer as OfferManager.Offer);
            m_offerPanel.gameObject.SetActive(true);            

            m_offerPanel.anchoredPosition = m_offerPanelInitialPos - new Vector2(0f, 900f);
            LeanTween.move(m_offerPanel, m_offerPanelInitialPos, m_transitionTime).setEase(LeanTweenType.easeOutBounce);
            LeanTween.delayedCall(0.1f, Game.UI.PlayBounceSound);
            Game.UI.PlayWhooshSound();
            LeanTween.delayedCall(0.6f, ShowRetryPanel);
        }
        else
        {
            ShowRetryPanel();
            m_offerPanel.gameObject.SetActive(false);
        }
    }

    private void ShowRetryPanel()
    {
        LeanTween.move(m_retryPanel, m_retryPanelInitialPos, m_transitionTime).setEase(LeanTweenType.easeOutElastic);
        Game.UI.PlayWhooshSound();
    }

    /// <summary>
    /// Shows the ad outcome on the offer button and re-enables the continue and revive buttons that
    /// OnClickedOffer disabled for video offers.
    /// </summary>
    private void OnAdComplete(bool success)
    {
        if(gameObject.activeInHierarchy)
        {
            if(success)
            {            
                m_offerButton.ShowAdvertCompleteSucessIcon();
            }
            else
            {
                m_offerButton.ShowAdvertCompleteFailIcon();
            }

            EnableContinueAndReviveButtons();
        }
    }

    /// <summary>
    /// Normal mode hands control to the UI's retry flow, and daily challenge leaves for the
    /// challenge state. In any other mode neither happens.
    /// </summary>
    private void OnBankCounted()
    {
        if (Game.State.NormalMode)
        {            
            Game.UI.ResultsRetry();
        }
        //daily challnege must go straight back
        else if (Game.State.DailyChallengeMode)
        {
            TransitionOut();
            Game.State.SwitchState("CHALLENGE");
        }
    }

    /// <summary>
    /// Acts only on an existing, uncompleted offer. Video-ad offers lock the buttons until
    /// OnAdComplete. "reviveForCoins" locks them until the offer resolves, and "purchaseRareOffer"
    /// runs the retry flow straight away.
    /// </summary>
    public void OnClickedOffer()
    {
        if(Game.Offers.HasCurrentOffer() && !Game.Offers.IsCurrentOfferCompleted)
        {
            Game.Offers.AcceptCurrentOffer();

            if (Game.Offers.GetIsCurrentOfferVideoAdvertOffer())
            {
                m_offerButton.EnableButton(false);
                m_offerButton.ShowAdvertLoadingIcon();

                m_continueButton.ButtonEnabled = false;
                DisableReviveButton();
            }

            if (Game.Offers.GetCurrentOfferAccepted() != null && Game.Offers.GetCurrentOfferAccepted().Id == "reviveForCoins")
            {
                m_continueButton.ButtonEnabled = false;
                DisableReviveButton();
            }

            if(Game.Offers.GetCurrentOfferAccepted() != null && Game.Offers.GetCurrentOfferAccepted().Id == "purchaseRareOffer")
            {
                OnClickedRetry();
            }
        }
    }

    public void OnClickedRetry()
    {
        //since this can occur in a number of phases this guard is important!
        if (!m_clickedRetry)
        {
            TeltaVanAnalytics.EndNormalGame(Game.State.Score.Distance, Game.Inventory.SessionCoins);
			if (Game.Inventory.LastUsedCharacter.NotNull()) {
				TeltaVanAnalytics.PostKongUsed(Game.Inventory.LastUsedCharacter.Id);
			}

            m_clickedRetry = true;

            // ApplySessionCoins runs before the bank target is read, so TotalCoins already
            // includes this run's coins.
            Game.Inventory.ApplySessionCoins();
            m_coinsBank.SetTargetValue(Game.Inventory.TotalCoins);

            if (Game.LiveEvents.GetCurrentEventQuestType() == LiveEventManager.EventDefinition.QuestType.DISTANCE_TOTAL)
            {
                Game.LiveEvents.CalculateDistanceRemaining(Game.State.Score.Distance);
            }

            Game.Offers.DeclineCurrentOffer();

            if (Game.Offers.HasCurrentOffer())
            {
                m_offerButton.EnableButton(false);
            }

            // When the bank needs counting, the session counter runs down to zero alongside it and
            // OnBankCounted follows the bank tally. Otherwise OnBankCounted runs immediately.
            if (m_coinsBank.NeedsToTally())
            {
                m_coinsSession.SetTargetValue(0); // NOTE! MUST happen before tally of bank as we are spending session coins!
                m_coinsSession.StartTally(Game.UI.CoinTallyProps, null);

                m_coinsBank.StartTally(Game.UI.CoinTallyProps, OnBankCounted);
            }
            else
            {
                OnBankCounted();
            }


            // Cancels any running retry panel tween, such as the elastic slide-in, so it cannot
            // fight the slide-out.
            LeanTween.cancel(m_retryPanel.gameObject);

            HideRetryPanel();
            Game.UI.PlayWhooshOutSound();

            if (m_replayViewHint != null && m_replayViewHint.activeSelf)
            {
                m_replayViewHint.SetActive(false);
            }

            Replays.DiscardRecording();

            Game.Offers.ClearCurrentOffer();
        }
    }

    /// <summary>
    /// Moves the panel back to the spot 400 below rest where OnEnable parks it.
    /// </summary>
    private void HideRetryPanel()
    {
        LeanTween.move(m_retryPanel, m_retryPanelInitialPos - new Vector2(0f, 400f), 0.3f).setEase(LeanTweenType.easeInQuint);
    }

    /// <summary>
    /// On success, both counters are re-synced with the inventory, and the bank uses purchase
    /// timing. Without a prior offer the button is disabled. A SECOND_CHANCE reward counts the bank
    /// down with spend timing, then revives through OnReviveCostTallied.
    /// </summary>
    private void OnOfferComplete(bool success, OfferManager.OfferBase currentOffer)
    {
        if(gameObject.activeInHierarchy)
        {
            if(success)
            {
                Game.Inventory.SaveSessionCoins(); //bit rubbish but top off session coins with any spend during offer body
                m_coinsSession.SetTargetValue(Game.Inventory.SessionCoins);
                if(m_coinsSession.NeedsToTally())
                {
                    m_coinsSession.StartTally(Game.UI.CoinTallyProps, null);
                }

                m_coinsBank.SetTargetValue(Game.Inventory.TotalCoins);
                if(m_coinsBank.NeedsToTally())
                {
                    m_coinsBank.StartTally(Game.UI.CoinPurchaseTiming, null);
                }

                if(Game.Offers.HasPriorOffer())
                {
                    m_offerButton.EnableButton(true);
                }
                else
                {
                    m_offerButton.EnableButton(false);
                    
                    if(currentOffer != null)
                    {
                        if(currentOffer.Reward == OfferManager.OfferRewardType.SECOND_CHANCE)
                        {
                            m_coinsBank.SetTargetValue(Game.Inventory.TotalCoins);
                            m_coinsBank.StartTally(Game.UI.CoinSpendProps, OnReviveCostTallied);
                            HideRetryPanel();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Grants the revive and switches the UI to revive. Both the second-chance offer and the item
    /// revive end here.
    /// </summary>
    private void OnReviveCostTallied()
    {
        Game.State.RewardRevive();
        Game.UI.ResultsRevive();
        Sound.Play(m_soundRevive);
    }

    /// <summary>
    /// Continue is always re-enabled; revive is re-enabled only if the player has not revived yet.
    /// </summary>
    private void EnableContinueAndReviveButtons()
    {
        m_continueButton.ButtonEnabled = true;

        if(!Game.State.HasRevived)
        {
            EnableReviveButton();
        }
        else
        {
            DisableReviveButton();
        }
    }

    public void SharePhoto()
    {
        InternalSharePhoto();        
    }	

    /// <summary>
    /// Formats the localised message with the run distance. If the string is missing or empty the
    /// text stays empty, but the screenshot is still shared.
    /// </summary>
    private void InternalSharePhoto()
    {
        string body = StringTable.Localise("GAME/SHARE_RESULTS_MSG");
        StringBuilder sb = new StringBuilder(128);

        if(body.NotNullOrEmpty())
        {
            sb.Append(string.Format(body, Game.State.Score.Distance.ToString())); 
            sb.Append(' ');
            sb.Append("http://share.example/game");
        }

        NativeUtils.ShareScreenie(sb.ToString(), m_image);
    }

    /// <summary>
    /// Removes itself as the callback first so it runs once, then shares only if
    /// write-external-storage permission was granted.
    /// </summary>
    private void OnPermissionsRequestCompleted(Prime31.EtceteraAndroidManager.PermissionsResult res)
    {
        NativeUtils.ClearPermissionsRequestCallback(OnPermissionsRequestCompleted);

        if (NativeUtils.CheckAndroidPermission(NativeUtils.AndroidPermission.WRITE_EXTERNAL_STORAGE))
        {
            Debug.Log("OnPermissionsRequestCompleted Got Permission");
            InternalSharePhoto();
        }
        else
        {
            Debug.Log("OnPermissionsRequestCompleted Failed to get Permission");
        }
    }

    /// <summary>
    /// Opens the replay UI, hides the hint and records the "hasViewedReplay" tutorial event.
    /// </summary>
    public void ShareRecording()
    {
        Replays.ShowReplayUI();

        if(m_replayViewHint != null)
        {
            m_replayViewHint.SetActive(false);
        }

        Game.Save.FirstTimeEvents.RegisterTutorialEvent("hasViewedReplay");
    }

    /// <summary>
    /// Runs only when a revive node exists. It consumes one auto-revive, locks the buttons,
    /// declines the offer and refreshes the count, then after 0.5s hides the retry panel and
    /// revives.
    /// </summary>
    public void OnClickedItemRevive()
    {
        if (Game.State.HasReviveNode()) //make sure we are not mid  transition
        {
            Game.Inventory.ConsumeBonus(GameBonus.AUTO_REVIVE);
            DisableReviveButton();

            m_continueButton.DisableButton();

            Game.Offers.DeclineCurrentOffer();
            m_offerButton.EnableButton(false);

            Sound.Play("revivePress");

            m_reviveCount.text = Game.Inventory.GetBonusCount(GameBonus.AUTO_REVIVE).ToString();

            LeanTween.delayedCall(0.5f, HideRetryPanel);
            LeanTween.delayedCall(0.5f, OnReviveCostTallied);
        }
    }
}

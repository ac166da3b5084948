/*
 * Runs the prize machine screen: on enable it resets the layout and sets up the play button and
 * prize banners, on play it charges coins and hands off to Game.State, and afterwards ShowResults
 * builds a win or lose panel. ShowResults picks one of four prize branches from Game.Offers
 * (character, custom accessory, hat, other) and schedules chains of LeanTween delayed calls that
 * drop the prize, play effects, slide in the bonus text and enable the results buttons. Fields
 * carry state between those callbacks: m_sessionCoins and m_prizeCoins feed the coin tally in
 * DropCharacter, m_textBuild holds share text until the screenshot arrives, and m_drumroll keeps
 * the looping sound between start and stop. Leaving the results always passes through TallyCoins,
 * which lets the coin counters finish before the next step runs.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UIPachinko : UIScreen
{
	#region Member Variables

	[SerializeField]
	private UIButton m_backButton;

	[SerializeField]
	private UIButton m_playButton;

	[SerializeField]
	private GameObject m_playButtonContainer;

    [SerializeField]
    private GameObject m_playHint;

    [SerializeField]
	private Text m_playButtonText;

	[SerializeField]
	private GameObject m_pachinkoForeground = null;

	[SerializeField]
	private UITallyText m_coinsSession;

	[SerializeField]
	private UITallyText m_totalCoins;

	[SerializeField]
	private AnimationCurve m_coinPulseAnimationCurve;

	[SerializeField]
	private Text m_totalAccessories;

	[SerializeField]
	private UIButton m_equipButton;

	[SerializeField]
	private Text m_pachinkoCost;

	[SerializeField]
	private Text m_noPrizesLeft;

	[SerializeField]
	private RectTransform m_controls;

	[SerializeField]
	private RectTransform m_continueHolder;

	[SerializeField]
	private GameObject m_prizeWindow;

	[SerializeField]
	private UIButton m_continueButton;

	[SerializeField]
	private UIButton m_shareButton;

	[SerializeField]
	private CanvasGroup m_darkness;

	[SerializeField]
	private GameObject m_newPrizes;

	[SerializeField]
	private GameObject m_specialPrizes;

	[SerializeField]
	private GameObject m_finalPrizes;

	[SerializeField]
	private RectTransform m_resultsPanel;

	[SerializeField]
	private Text m_resultText;

	[SerializeField]
	private Text m_resultCharacterText;

	[SerializeField]
	private GameObject m_sessionCoinsHolder;

	[SerializeField]
	private RectTransform m_characterRender;

	[SerializeField]
	private RectTransform m_characterShines;

	[SerializeField]
	private GameObject m_retakeIcon;

	[SerializeField]
	private Text m_bonusWinUI;

	[SerializeField]
	private Text m_specialPrizesText;

    public string m_soundInsufficientFunds = "uiGank";

    [SerializeField]
	private string m_soundStart = "uiPachinkoStart";

	[SerializeField]
	private string m_soundHurryPachinko = "pachinkoWin";

	[SerializeField]
	private string m_soundWin = "pachinkoWin";

	[SerializeField]
	private GameObject m_saleSticker;

	/// <summary>
	/// Y positions for m_continueHolder chosen in ShowResults: a win places it lower, at -512,
	/// beneath the visible prize window; a loss places it at -110, with the prize window hidden.
	/// </summary>
	private float m_continueWinPos = -512.0f;

	private float m_continueLosePos = -110.0f;

	/// <summary>
	/// Reused for each share message. It is filled in OnClickedShareButton and read only later, in
	/// OnScreenieTaken, so it must not be cleared between the two calls.
	/// </summary>
	private StringBuilder m_textBuild = new StringBuilder(128);

	private Vector2 m_resultsPanelInitialPos;

	private Vector2 m_controlsInitialPos;

	/// <summary>
	/// Null means no drumroll is held, so StartDrumroll creates one; StopDrumroll stops it and
	/// resets the field to null.
	/// </summary>
	private DarkTonic.MasterAudio.PlaySoundResult m_drumroll;

	/// <summary>
	/// Set by SetUpPlayButton; OnClickPlay uses it to choose between buying a prize refresh and
	/// starting a play.
	/// </summary>
	private bool m_playButtonIsHurry = false;

	/// <summary>
	/// Bonus coins from an "other" prize, reset to 0 on every ShowResults call; DropCharacter
	/// tallies them only when greater than zero.
	/// </summary>
	private int m_prizeCoins;

	/// <summary>
	/// Session coin total read at the start of ShowResults, before any prize coins are added, so
	/// DropCharacter can add m_prizeCoins on top of it for display.
	/// </summary>
	private int m_sessionCoins;
	#endregion

	#region MonoBehaviour Methods

	/// <summary>
	/// The initial anchored positions are captured once because tweens later move both panels;
	/// OnEnable, ShowResults and ShowControls restore them from these values. The event handlers
	/// subscribed here can fire while the screen is inactive, which is why several of them check
	/// activeInHierarchy.
	/// </summary>
	void Awake()
	{
		m_controlsInitialPos = m_controls.anchoredPosition;
		m_resultsPanelInitialPos = m_resultsPanel.anchoredPosition;

		Game.Offers.OnNewPrizes += OnNewPrizes;
		Game.Offers.OnOfferCompleted += OnOfferComplete;
		Game.LiveEvents.OnLiveEventUpdated += OnEventUpdated;
		Game.LiveEvents.OnEventOver += OnEventOver;
	}

    /// <summary>
    /// Refreshes the total coin counter only when the screen is visible and the offer succeeded,
    /// and tallies it toward the new inventory total.
    /// </summary>
    private void OnOfferComplete(bool success, OfferManager.OfferBase offer)
    {
        if (this.gameObject.activeInHierarchy)
        {
            if (success)
            {
                m_totalCoins.SetTargetValue(Game.Inventory.TotalCoins);

                if (m_totalCoins.NeedsToTally())
                {
                    m_totalCoins.StartTally(Game.UI.CoinTallyProps);
                }
            }
        }
    }

	/// <summary>
	/// When the live event ends, the sale sticker is hidden and the cost label goes back to the
	/// regular play cost.
	/// </summary>
	private void OnEventOver()
	{
		m_saleSticker.SetActive (false);
		SetPachinkoCost ();
	}

	/// <summary>
	/// The sticker follows whether the prize machine cost modifier is active; the cost text is not
	/// changed here.
	/// </summary>
	private void OnEventUpdated(bool onStartUp)
	{
		if (Game.LiveEvents.IsModifierActive (LiveEventManager.EventDefinition.EventModifierType.PRIZE_MACHINE_COST))
		{
			m_saleSticker.SetActive (true);
		}
		else
		{
			m_saleSticker.SetActive (false);
		}
	}

	/// <summary>
	/// New prizes can turn a "hurry" button back into a normal play button, so the button is
	/// rebuilt; the banner is refreshed only if the new-prizes banner is currently showing.
	/// </summary>
	private void OnNewPrizes()
	{
		if (this.gameObject.activeInHierarchy)
		{
			if (m_newPrizes.activeInHierarchy)
			{
				ShowPrizeTimer();
			}

			SetUpPlayButton ();
		}
	}

	/// <summary>
	/// Also hides the shared character render, which ShowResults shows for wins.
	/// </summary>
	public override void Hide()
	{
		base.Hide();
		Game.UI.SingleKongRender.Hide(false);
	}

    public override void Show()
    {
        base.Show();
    }

    /// <summary>
    /// Puts every element back into its pre-play state, because an earlier visit may have left
    /// controls slid away, the darkness faded, the results panel open or the counters shifted.
    /// </summary>
    public void OnEnable()
	{
		Game.State.ResetPachinko();

		ShowRetakeIcon (false);

		m_darkness.alpha = 1.0f;
		m_pachinkoForeground.SetActive(true);
		m_controls.gameObject.SetActive (true);
		m_controls.anchoredPosition = m_controlsInitialPos;
		// Total coins sit centred at x 0 before play; ShowResults shifts them to 162 to sit beside
		// the session coins.
		m_totalCoins.transform.parent.SetLocalPosX(0.0f);
		m_totalCoins.SetTargetValue (Game.Inventory.TotalCoins, Game.Inventory.TotalCoins);
		// SetUpPlayButton below writes the cost text again, so when no prizes are left the hurry
		// cost replaces the value set here.
		SetPachinkoCost ();
		m_backButton.ProtrudeButton ();
		m_playButton.ProtrudeButton ();
		SetHeadingVisible (false);
		m_characterShines.gameObject.SetActive (false);
		HideResultsPanel ();
		// Session coins are parked off screen at x -550 until ShowResults moves them to -158.
		m_sessionCoinsHolder.transform.SetLocalPosX(-550.0f);

		SetUpPlayButton ();
		ShowPrizeTimer ();

		ShowRetakeIcon (false);

	    // The hint shows only until the first press of play registers "seenPachinko"; the title
	    // screen's matching hint is turned off here.
	    if (!Game.Save.FirstTimeEvents.IsTutorialEventRegistered("seenPachinko"))
	    {
	        m_playHint.SetActive(true);
	        Game.UI.Title.PachinkoHint.SetActive(false);
	    }

		if (Game.LiveEvents.IsModifierActive (LiveEventManager.EventDefinition.EventModifierType.PRIZE_MACHINE_COST))
		{
			m_saleSticker.SetActive (true);
		}
		else
		{
			m_saleSticker.SetActive (false);
		}
	}

	/// <summary>
	/// Both branches show the play container; they differ only in label, cost text and the hurry
	/// flag. With no prizes available, the button buys a prize refresh at the hurry cost instead of
	/// starting a play.
	/// </summary>
	private void SetUpPlayButton()
	{
		m_playButton.interactable = true;
		m_noPrizesLeft.gameObject.SetActive (false);
		m_playButtonContainer.SetActive (false);


		if (Game.Offers.IsPrizesAvailable)
		{
			m_playButtonText.SetLocalisionTerm ("GAME/PLAY");
			m_pachinkoCost.text = Game.Offers.PachinkoCost.ToString ();
			m_playButtonIsHurry = false;
			m_playButtonContainer.SetActive (true);
		}
		else
		{
				m_playButtonText.SetLocalisionTerm ("GAME/HURRY_PRIZES");
				m_pachinkoCost.text = Game.Offers.PachinkoHurryCost.ToString ();
				m_playButtonIsHurry = true;
				m_playButtonContainer.SetActive (true);
		}
	}

	/// <summary>
	/// The result heading and the prize banners never show together: showing the heading hides
	/// every banner, and hiding it brings back the correct banner through ShowPrizeTimer.
	/// </summary>
	private void SetHeadingVisible(bool showHeading = true)
	{
		m_resultText.transform.parent.gameObject.SetActive (showHeading);

		if(showHeading)
		{
			m_newPrizes.SetActive (false);
			m_finalPrizes.SetActive (false);
			m_specialPrizes.SetActive (false);
		}
		else
		{
			ShowPrizeTimer ();
		}
	}

	/// <summary>
	/// Live event prize overrides replace the new-prizes banner with a special banner titled by the
	/// current event.
	/// </summary>
	private void ShowPrizeTimer()
	{
		if (Game.LiveEvents.HasPrizeOverrides ())
		{
			m_specialPrizes.SetActive (true);
			m_specialPrizesText.text = Game.LiveEvents.GetTitle ();
			m_newPrizes.SetActive (false);
		}
		else
		{
			m_newPrizes.SetActive (true);
			m_specialPrizes.SetActive (false);
		}
	}

    private void SetPachinkoCost()
    {
        m_pachinkoCost.text = Game.Offers.PachinkoCost.ToString();
    }

    /// <summary>
    /// The foreground object is active only while this screen is enabled; OnEnable turns it back
    /// on.
    /// </summary>
    public void OnDisable()
	{
		m_pachinkoForeground.SetActive(false);
	}
	#endregion

	#region Click Handling

	/// <summary>
	/// The tutorial event is registered on every press, even when the player cannot afford the
	/// action.
	/// </summary>
	public void OnClickPlay()
	{
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("seenPachinko");
		m_playHint.SetActive(false);

        if (m_playButtonIsHurry)
        {
			// A hurry purchase tallies the counter down from TotalCoinsPrev to TotalCoins and
			// locks the button; 0.1 s later SetUpPlayButton unlocks it and, if prizes are now
			// available, switches it to the play label.
			if (Game.Offers.CanAffordPachinkoHurry ())
			{
				Game.Offers.BuyHurryNewPrizes();	

				m_totalCoins.SetTargetValue(Game.Inventory.TotalCoins, Game.Inventory.TotalCoinsPrev);
				if (m_totalCoins.NeedsToTally ())
				{
					m_totalCoins.StartTally (Game.UI.CoinSpendProps);	
				}

				m_playButton.interactable = false;
				Sound.Play (m_soundHurryPachinko);

				LeanTween.delayedCall (0.1f, SetUpPlayButton);
			}
			else
			{
				InsufficientFunds ();
			}
        }
        else if (Game.Offers.CanAffordPachinko())
        {
            // Back and play stay locked until PackinkoResultsFinish unlocks them at the end of the
            // results.
            m_backButton.interactable = false;
            m_playButton.interactable = false;

            // Stops tweens on this object and on the darkness overlay, so a fade-in still pending
            // from PackinkoResultsFinish (0.5 s delay) cannot undo the 0.25 s fade-out that
            // follows.
            LeanTween.cancel(this.gameObject);
            LeanTween.cancel(m_darkness.gameObject);
            LeanTween.alphaCanvas(m_darkness, 0.0f, 0.25f);
            Game.Offers.BuyPachinko();

            m_totalCoins.SetTargetValue(Game.Inventory.TotalCoins, Game.Inventory.TotalCoinsPrev);
            // The game starts only after the spend tally completes, or right away when there is
            // nothing to tally.
            if (m_totalCoins.NeedsToTally())
            {
                m_totalCoins.StartTally(Game.UI.CoinSpendProps, Game.State.StartPachinko);
            }
            else
            {
                Game.State.StartPachinko();
            }

            LeanTween.delayedCall(2.0f, HideControls);

			Game.MusicManager.StopMusic();
			Sound.Play (m_soundStart);

			DisableResultsButtons ();
        }
		else
		{
			InsufficientFunds ();
		}
    }

	/// <summary>
	/// Shared by both play paths whenever the player cannot afford them. It records the entry
	/// point, opens the purchases screen with this screen passed along, and plays the refusal
	/// sound.
	/// </summary>
	private void InsufficientFunds()
	{
		TeltaVanAnalytics.TrackIAPEntryPoint ("PACHINKO_PLAY");
		Game.UI.ShowPurchases (false, Game.UI.Pachinko);
		Sound.Play (m_soundInsufficientFunds);
	}

    private void HideControls()
    {
        m_controls.gameObject.SetActive(false);
    }

    private void OnEquipCharacterComplete()
    {
        Game.UI.PachinkoBack();
    }

	/// <summary>
	/// Timeline for a win, measured from this call: the prize drops at 1.1 s and effects start at
	/// 1.35 s. Characters take an automatic photo at 2.25 s and enable buttons at 2.4 s. Hats and
	/// other prizes slide in the bonus text at 2.0 s. Accessories go through GrowAccessory at about
	/// 2.1 s and only enable buttons after DoSlideIn, at about 4.8 s.
	/// </summary>
	internal void ShowResults()
	{
		m_sessionCoins = Game.Inventory.SessionCoins;

		m_resultsPanel.gameObject.SetActive (true);
		m_resultsPanel.anchoredPosition = m_resultsPanelInitialPos;
		m_sessionCoinsHolder.transform.SetLocalPosX(-158.0f);
		m_totalCoins.transform.parent.SetLocalPosX(162.0f);

		// The total counter is aimed at total plus session coins, starting from the current total.
		// The session counter starts at the session amount with a target of 0, so a later tally
		// moves coins from one counter to the other.
		m_totalCoins.SetTargetValue (Game.Inventory.TotalCoins + m_sessionCoins, Game.Inventory.TotalCoins);
		m_coinsSession.SetTargetValue (0, m_sessionCoins);

		m_bonusWinUI.transform.parent.gameObject.SetActive (false);
		m_bonusWinUI.transform.SetLocalPosX(360.0f);
		m_equipButton.transform.parent.gameObject.SetActive (false);
		m_shareButton.transform.parent.gameObject.SetActive (false);
		m_totalAccessories.transform.parent.gameObject.SetActive (false);

		m_prizeCoins = 0;

		SetHeadingVisible (true);
		if (Game.Offers.RecentPrizeUnlock != null)
		{
			Game.UI.SingleKongRender.SetMode (SingleKongRender.MenuScreen.PACHINKO);
			Game.UI.SingleKongRender.Show();
		
			LeanTween.delayedCall(1.1f, DropCharacter);
			string prizeName = null;

            if (m_characterRender.NotNull())
            {
                m_characterRender.gameObject.SetActive(true);
            }

			if (m_characterShines.NotNull ())
			{
				m_characterShines.gameObject.SetActive (false);
				LeanTween.delayedCall (1.35f, ShowCharacterEffects);
			}

			if (Game.Offers.RecentPrizeIsCharacter)
			{
				m_equipButton.transform.parent.gameObject.SetActive (true);
				m_shareButton.transform.parent.gameObject.SetActive (true);
				m_equipButton.SetLocalizedText ("GAME/SELECT_N_PLAY");
				LeanTween.delayedCall(2.25f, OnClickedShareButton);
				LeanTween.delayedCall(2.40f, EnableResultsButtons);

				CharacterTemplate char_template = Game.Entities.GetTemplate<CharacterTemplate> ("character", Game.Offers.RecentPrizeUnlock);
				if(char_template.NotNull ())
				{
					prizeName = char_template.DisplayName;
				}
			}
			else if(Game.Offers.RecentPrizeIsCustomAccessory)
			{
				m_totalAccessories.transform.parent.gameObject.SetActive(true);
				// Shows the count before this prize; DoTally later writes the full count, so the
				// display appears to go up by one.
				m_totalAccessories.text = (Game.CustomCharacters.GetNumUnlockedAccessories() - 1).ToString();
				m_bonusWinUI.transform.parent.gameObject.SetActive(true);
				prizeName = "GAME/PACHINKO_ACCESSORY_TITLE";

				m_bonusWinUI.SetLocalisionTerm("GAME/PACHINKO_ACCESSORY_DESC");
				DisableResultsButtons();
			}
			else if(Game.Offers.RecentPrizeIsHat)
			{
				m_equipButton.transform.parent.gameObject.SetActive (true);
				m_equipButton.SetLocalizedText ("GAME/SELECT_N_PLAY");
				prizeName = "GAME/PACHINKO_HAT_TITLE";
				m_bonusWinUI.transform.parent.gameObject.SetActive (true);

				var localisedName = StringTable.Localise (Game.Offers.RecentPrizeUnlockDisplayName);
				var hatName = localisedName.ToTitleCase ();

				string winStr = StringTable.LocaliseWithInsertions ("GAME/PACHINKO_HAT_DESCRIPTION", hatName);
				m_bonusWinUI.text = winStr;


				LeanTween.delayedCall(2.00f, DoSlideIn);
				LeanTween.delayedCall(2.40f, EnableResultsButtons);
				DisableResultsButtons();
			}
			else
			{
				m_bonusWinUI.transform.parent.gameObject.SetActive(true);
				// Other prizes are described by a character template. A COINS bonus is recorded in
				// m_prizeCoins, and the description is used as a format string with the bonus
				// count; for example, "{0} coins" with 20 becomes "20 coins".
				CharacterTemplate char_template = Game.Entities.GetTemplate<CharacterTemplate> ("character", Game.Offers.RecentPrizeUnlock);
				if(char_template.NotNull ())
				{
					prizeName = char_template.DisplayName;
					if(char_template.m_prizeBonus == NonCharacterPrizes.COINS)
					{
						m_prizeCoins = char_template.m_prizeBonusCount;
					}

					var prizeDesc = StringTable.Localise(char_template.m_prizeBonusDescription);
					if(prizeDesc.NotNullOrEmpty ())
					{
						m_bonusWinUI.SetTextNonLocalised(string.Format(prizeDesc, char_template.m_prizeBonusCount));
					}
				}	

				// Adds the prize coins to the session before ApplySessionCoins below; the result
				// is zero coins unless the COINS case above set m_prizeCoins.
				Game.Inventory.AddSessionCoins(m_prizeCoins);

				LeanTween.delayedCall(2.00f, DoSlideIn);
			}

			if(m_resultText.NotNull ())
			{
				m_resultText.SetLocalisionTerm("GAME/YOU_WON");
				m_resultText.alignment = TextAnchor.MiddleCenter;
			}

			if(m_resultCharacterText.NotNull ())
			{
				m_resultCharacterText.gameObject.SetActive(false);
				m_resultCharacterText.SetLocalisionTerm(prizeName);
			}

			Sound.Play("pachinkoRollUp");

			m_continueHolder.anchoredPosition = new Vector2 (m_continueHolder.anchoredPosition.x, m_continueWinPos);
			m_prizeWindow.SetActive(true);
		}
		else
		{
			// On a loss the results buttons are enabled at once, because no reveal animation runs.
			m_resultCharacterText.gameObject.SetActive(false);
			m_bonusWinUI.transform.parent.gameObject.SetActive(true);

			if (m_resultText.NotNull())
			{
				m_resultText.SetLocalisionTerm("GAME/BAD_LUCK");
				m_resultText.alignment = TextAnchor.MiddleCenter;
			}

			if(m_characterRender.NotNull())
			{
				m_characterRender.gameObject.SetActive(false);
			}

			if (m_characterShines.NotNull ())
			{
				m_characterShines.gameObject.SetActive(false);
			}

			m_continueHolder.anchoredPosition = new Vector2 (m_continueHolder.anchoredPosition.x, m_continueLosePos);
			m_prizeWindow.SetActive(false);
			EnableResultsButtons();
		}

		Game.Inventory.ApplySessionCoins();
	}

	/// <summary>
	/// Accessory prizes only play a sound here and keep the shines hidden; the shines appear later
	/// from TransformAccessory. Every other prize pops the shines now and restarts the music, which
	/// was stopped on play, 2 s later.
	/// </summary>
	private void ShowCharacterEffects()
	{
		CharacterTemplate char_template = Game.Entities.GetTemplate<CharacterTemplate> ("character", Game.Offers.RecentPrizeUnlock);

		if (Game.Offers.RecentPrizeIsCustomAccessory)
		{
			Sound.Play (SoundDefines.PACHINKO_PRIZE);
			m_characterShines.gameObject.SetActive (false);
		}
		else
		{
			DoWinEffects ();

			LeanTween.delayedCall (2.00f, RestartMusic);
		}
	}

	/// <summary>
	/// The shines start at scale 0 and spring to full size over 0.8 s with an elastic ease.
	/// </summary>
	private void DoWinEffects()
	{
		Sound.Play (m_soundWin);
		m_characterShines.gameObject.SetActive (true);
		m_characterShines.transform.SetLocalScale (0.0f);
		LeanTween.scale (m_characterShines.gameObject, Vector3.one, 0.8f).setEase (LeanTweenType.easeOutElastic);
	}

	private void RestartMusic()
	{
		Game.MusicManager.PlayMusic ("songPachinko");
	}

	/// <summary>
	/// Hat prizes also select RecentPrizeUnlock, which names the character that wears the hat. The
	/// exit tally runs whatever the prize was.
	/// </summary>
	public void OnEquipCharacter()
    {
        if (Game.Offers.RecentPrizeUnlock != null)
        {
			if (Game.Offers.RecentPrizeIsCharacter || Game.Offers.RecentPrizeIsHat)
            {
                Game.Instance.SetSelectedCharacter (Game.Offers.RecentPrizeUnlock);
            }
            else
            {
                Debug.LogError("OnEquipCharacter - Didnt win a character to equip.");
            }
        }

		TallyAndExit ();
	}

	/// <summary>
	/// If the photo dialog's object is still active immediately after Hide, the tally waits 0.5 s
	/// before starting. Either way the screen ends in Game.UI.PachinkoBack.
	/// </summary>
	private void TallyAndExit()
	{
		Game.UI.PhotoDialog.Hide(false);

		if(Game.UI.PhotoDialog.gameObject.activeSelf)
		{
			LeanTween.delayedCall(0.5f, TallyToEquip);
		}
		else
		{
			TallyCoins(OnEquipCharacterComplete);
		}

		DisableResultsButtons ();
	}

	/// <summary>
	/// The choice is made from the total counter alone: when it needs a tally, the session counter
	/// runs down alongside it and onComplete fires when the total tally ends; otherwise onComplete
	/// runs immediately.
	/// </summary>
	private void TallyCoins(System.Action onComplete)
	{
		m_coinsSession.SetTargetValue(0);
		if (m_totalCoins.NeedsToTally())
		{
			m_coinsSession.StartTally(Game.UI.CoinTallyProps);
			m_totalCoins.StartTally(Game.UI.CoinTallyProps, onComplete);
		}
		else
		{
			onComplete();
		}
	}

	private void TallyPrizeCoins()
	{
		if (m_coinsSession.NeedsToTally())
		{
			m_coinsSession.StartTally(Game.UI.CoinTallyProps);
		}
	}

	/// <summary>
	/// The results panel slides 700 units down over 0.5 s and is then deactivated. There are three
	/// exits: the photo dialog is still up (wait 0.5 s, then stay on this screen), a custom intro
	/// is pending (leave through TallyAndExit), or the usual case (tally, then reset for another
	/// play).
	/// </summary>
	public void OnContinue()
	{
		DisableResultsButtons ();
		Game.UI.PhotoDialog.Hide(false);
		ShowRetakeIcon (false);
		LeanTween.move(m_resultsPanel, new Vector2 (m_resultsPanelInitialPos.x, m_resultsPanelInitialPos.y - 700.0f), 0.5f).setEase(LeanTweenType.easeInQuint).setOnComplete(HideResultsPanel);

		m_totalCoins.SetTargetValue(Game.Inventory.TotalCoins);

		if (Game.UI.PhotoDialog.gameObject.activeSelf)
		{
			LeanTween.delayedCall(0.5f, TallyToRetry);
		}
		else if (Game.CustomCharacters.NeedToDoCustomIntro ())
		{
			TallyAndExit ();
		}
		else
		{
			TallyCoins (PackinkoResultsFinish);
		}

		Game.UI.PlayWhooshOutSound ();
	}

	public void TallyToRetry()
	{
		TallyCoins (PackinkoResultsFinish);
	}

	public void TallyToEquip()
	{
		TallyCoins (OnEquipCharacterComplete);
	}

	public void ShowRetakeIcon(bool visible = true)
	{
		m_retakeIcon.SetActive (visible);
	}

	/// <summary>
	/// Restores the pre-play layout: the session holder returns to -550, the total returns to 0,
	/// the controls bounce in 0.35 s later, and the darkness fades back to full after a 0.5 s
	/// delay. SetUpPlayButton runs after SetPachinkoCost, so its cost text is the one that remains.
	/// </summary>
	private void PackinkoResultsFinish()
	{
		Game.State.ResetPachinko();
		SetPachinkoCost();
		SetHeadingVisible (false);
		m_backButton.interactable = true;
		m_playButton.interactable = true;
		LeanTween.moveLocalX(m_sessionCoinsHolder, -550.0f, 0.5f).setEase(LeanTweenType.easeInQuart);
		LeanTween.moveLocalX(m_totalCoins.transform.parent.gameObject, 0.0f, 0.5f).setEase(LeanTweenType.easeInQuart);
		LeanTween.delayedCall(0.35f, ShowControls);

		LeanTween.alphaCanvas (m_darkness, 1.0f, 0.5f).setDelay (0.5f);

		SetUpPlayButton ();
	}

	private void ShowControls()
	{
		m_controls.gameObject.SetActive (true);
		// The controls start 400 units below their home position and bounce up to it over 0.5 s.
		m_controls.anchoredPosition = new Vector2(m_controlsInitialPos.x, m_controlsInitialPos.y - 400.0f);
		LeanTween.move(m_controls, m_controlsInitialPos, 0.5f).setEase(LeanTweenType.easeOutBounce);
		LeanTween.delayedCall(0.1f, Game.UI.PlayBounceSound);
	}

	private void HideResultsPanel()
	{
		m_resultsPanel.gameObject.SetActive (false);
	}

	/// <summary>
	/// RecentPrizeHatUnlock must match a HatDefines.HatId member name exactly, or Enum.Parse
	/// throws.
	/// </summary>
	public void DropCharacter()
	{
		if (m_resultCharacterText.NotNull())
		{
			m_resultCharacterText.gameObject.SetActive(true);
			m_resultText.alignment = TextAnchor.MiddleRight;
		}

		if (Game.Offers.RecentPrizeIsHat)
		{
			var hatId = (HatDefines.HatId)Enum.Parse (typeof(HatDefines.HatId), Game.Offers.RecentPrizeHatUnlock);
			Game.UI.SingleKongRender.Drop(Game.Offers.RecentPrizeUnlock, hatId);
		}
		else
		{
			Game.UI.SingleKongRender.Drop(Game.Offers.RecentPrizeUnlock);
		}

		if(Game.Offers.RecentPrizeIsCustomAccessory)
		{ 
			LeanTween.delayedCall(1.0f, GrowAccessory);
		}
		else if(m_prizeCoins > 0)
		{
			// For example, 50 session coins and a 20-coin prize set the session counter's target
			// to 70; the tally starts 1 s later.
			m_coinsSession.SetTargetValue(m_sessionCoins + m_prizeCoins);
			LeanTween.delayedCall(1.0f, TallyPrizeCoins);
		}
	}

	/// <summary>
	/// A drumroll sound is created only when none is held; repeated calls just set the held sound
	/// back to full volume.
	/// </summary>
	public void StartDrumroll()
	{
		if (m_drumroll == null)
		{
			m_drumroll = Sound.PlayAndRemember ("pachinkoRoll");
		}
			
		if (m_drumroll != null && m_drumroll.ActingVariation != null)
		{
			m_drumroll.ActingVariation.VarAudio.volume = 1.0f;
		}
	}

	public void PlayLoseSounds()
	{
		Sound.Play("uiPachinkoNoPrize");

		// Music stops while no prize message is displayed.
		LeanTween.delayedCall(1.0f, RestartMusic);
	}

	/// <summary>
	/// Clearing the field lets the next StartDrumroll play a fresh sound.
	/// </summary>
	public void StopDrumroll()
	{
		if (m_drumroll != null && m_drumroll.ActingVariation != null)
		{
			m_drumroll.ActingVariation.Stop();
		}

		m_drumroll = null;
	}

	/// <summary>
	/// Also called automatically 2.25 s after a character win. If the localised message or the
	/// character is missing, the share text is just a space followed by the link.
	/// </summary>
	public void OnClickedShareButton()
	{
		Game.UI.DoPhotoFlash ();
		Game.UI.SingleKongRender.OnTakePhoto ();

		var str = StringTable.Localise("GAME/SHARE_CHARACTER_MSG");
		m_textBuild.Clear ();
		if (str.NotNullOrEmpty () && Game.UI.SingleKongRender.Character.NotNull())
		{
			m_textBuild.AppendFormat(str, StringTable.Localise(Game.UI.SingleKongRender.Character.Template.DisplayName).ToTitleCase());
		}

		m_textBuild.Append (' ');
		m_textBuild.Append ("http://applink.example/slingkong");

		// The screenshot arrives later through OnScreenieTaken, which reads the text built above.
		Game.UI.SingleKongRender.TakeScreenie (OnScreenieTaken);
	}

	private void OnScreenieTaken(RenderTexture tex)
	{
		Game.UI.PhotoDialog.Show (tex, m_textBuild.ToString (), UI.ShareLocation.PACHINKO);
		ShowRetakeIcon (true);
	}

	private void EnableResultsButtons()
	{
		m_shareButton.interactable = true;
		m_equipButton.interactable = true;
		m_continueButton.interactable = true;
	}

	private void DisableResultsButtons()
	{
		m_shareButton.interactable = false;
		m_equipButton.interactable = false;
		m_continueButton.interactable = false;
	}

	/// <summary>
	/// First step of the accessory reveal: grow (at 0), transform (+1 s), a star particle (+1.7 s),
	/// the count update (+2 s), then the slide-in (+2.5 s).
	/// </summary>
	private void GrowAccessory()
	{
		Game.UI.SingleKongRender.GrowCharacter ();
		Game.Entities.SpawnParticle (ParticleDefines.ACCESSORY_EXPLODE, m_characterShines.transform.position);
		LeanTween.delayedCall (1.0f, TransformAccessory);
		Sound.Play (SoundDefines.TWINKLE_BUILDUP);
	}

	private void TransformAccessory()
	{
		Game.UI.SingleKongRender.RevealAccessoryPrize (Game.Offers.RecentPrizeUnlock);
		LeanTween.delayedCall (0.7f, DoPreTally);

		DoWinEffects ();
	}

	private void DoPreTally()
	{
		Game.Entities.SpawnParticle (ParticleDefines.STAR_TALLY, m_totalAccessories.transform.position);
		LeanTween.delayedCall (0.3f, DoTally);
	}

	/// <summary>
	/// A slot counts as newly unlocked only when the new accessory count equals its requirement
	/// exactly, so each slot triggers once, on the prize that reaches its threshold. Two slots with
	/// the same requirement would each schedule confetti.
	/// </summary>
	private void DoTally()
	{
		m_totalAccessories.text = Game.CustomCharacters.GetNumUnlockedAccessories().ToString();
		Sound.Play (SoundDefines.STAR_TALLY);

		LeanTween.delayedCall (0.5f, DoSlideIn);

		// Look for custom kong unlocks
		for (int i = 0; i < Game.CustomCharacters.GetNumCustomSlots (); i++)
		{
			if (Game.CustomCharacters.GetNumUnlockedAccessories () == Game.CustomCharacters.GetAccessoriesRequiredForSlot ((CustomCharacterManager.CustomCharacterSlot)i))
			{
				LeanTween.delayedCall (0.7f, DoNewCustomKong);

				m_bonusWinUI.SetLocalisionTerm("GAME/PACHINKO_KONGME_UNLOCKED");
			}
		}
	}

	/// <summary>
	/// The bonus text moves from x 360, where ShowResults placed it, to 0 over 0.2 s; the results
	/// buttons are enabled when the move finishes, and the music restarts 0.4 s after the call.
	/// </summary>
	private void DoSlideIn()
	{
		LeanTween.moveLocalX(m_bonusWinUI.gameObject, 0.0f, 0.2f).setOnComplete(EnableResultsButtons).setEase(LeanTweenType.easeOutQuad);
		Sound.Play ("whooshShort");

		LeanTween.delayedCall (0.4f, RestartMusic);
	}

	private void DoNewCustomKong()
	{
		Game.Entities.SpawnParticle (ParticleDefines.NEW_EVENT_CONFETTI, m_bonusWinUI.transform.position);
		Sound.Play (SoundDefines.BASIC_CONFETTI);
	}

	#endregion
}

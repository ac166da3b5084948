/*
 * Drives the game's title screen: it shows coins, head-start bonuses, live-event visuals, the
 * prize and event buttons and a chain of one-off dialogs, and runs the countdown that opens a
 * frenzy event. Init subscribes the handlers to language, offer, theme, live-event, login and
 * currency events, so later changes refresh the screen without polling. OnHeadingToTitle refreshes
 * counters before the camera settles. OnTitleSettled then sets up the buttons, picks at most one
 * prompt or interstitial and re-enables input. The frenzy countdown runs as LeanTween delayed
 * calls, DoFrenzyIntro through DoFrenzyStartTimer. The rest of the title state is shared through
 * the Game singletons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UITitle : UIScreen
{
	[SerializeField]
	private UIButton m_options;

	[SerializeField]
	private RectTransform m_charactersHolder;

	[SerializeField]
	private UIButton m_prizes;

	[SerializeField]
	private UIButton m_characters;

	[SerializeField]
	private UIButton m_purchases;

	[SerializeField]
	private UIButton m_hatCycle;

	[SerializeField]
	private UIButton m_gameServices;

	[SerializeField]
	private UIButton m_gameCircle;

	[SerializeField]
	private UIScreen m_gameServicesScreen;

	[SerializeField]
	private UIButton m_gameCenter;

	[SerializeField]
	private UITallyText m_coins;

	/// <summary>
	/// Glow on the prize button, started or looped by SetUpPrizesButton.
	/// </summary>
	[SerializeField]
	private UIButtonFlash m_prizeGlow;

	[SerializeField]
	private UIButtonFlash m_characterGlow;

	[SerializeField]
	private UIButtonFlash m_hatGlow;

	/// <summary>
	/// Normal title buttons; hidden during a frenzy and while the tutorial is shown.
	/// </summary>
	[SerializeField]
	private GameObject m_buttons;

	[SerializeField]
	private CanvasGroup m_challengeButton;

	[SerializeField]
	private Text m_newPrizes;

	[SerializeField]
	private GameObject m_newPrizesTimer;

	[SerializeField]
	private GameObject m_tutorial;

	[SerializeField]
	private GameObject m_charactersDisabled;

	[SerializeField]
	private GameObject m_prizesDisabled;

	[SerializeField]
	private Image m_logoMain;

	/// <summary>
	/// Shown only when the language code is "ja", in OnSetLanguage.
	/// </summary>
	[SerializeField]
	private Image m_logoSubtitle;

	[SerializeField]
	private GameObject m_logoPrizeWheel;

	[SerializeField]
	private Image m_logoPrizeWheelSprite;

	/// <summary>
	/// Shown when head starts are owned or the INFINITE_BOOST modifier is active; the characters
	/// holder is moved down while it is visible.
	/// </summary>
	[SerializeField]
	private GameObject m_logoSuperSling;

	/// <summary>
	/// Slider used as an on/off switch: 0 is off and 1 is on; OnChangeHeadStart reads it back as an
	/// int.
	/// </summary>
	[SerializeField]
	private Slider m_headStartToggle;

	[SerializeField]
	private Text m_superSlingCount;

	[SerializeField]
	private UIButton m_eventButton;

	[SerializeField]
	private GameObject m_eventNotification;

	[SerializeField]
	private Image m_collectable;

	[SerializeField]
	private Image m_collectableShadow;

	[SerializeField]
	private Text m_collectableCount;

	[SerializeField]
	private GameObject m_frenzyHolder;

	[SerializeField]
	private Text m_frenzyCountdown;

	[SerializeField]
	private Text m_frenzyTitle;

	[SerializeField]
	private GameObject m_frenzyTimer;

	[SerializeField]
	private Image m_frenzyIcon;

	[SerializeField]
	private Image m_frenzyIconShadow;

	/// <summary>
	/// Active from the start of the frenzy countdown until "GO" so taps are blocked.
	/// </summary>
	[SerializeField]
	private GameObject m_frenzyInputBlocker;

	[SerializeField]
	private UIArrows[] m_frenzyArrows;

	[SerializeField]
	private GameObject m_newsNotification;

	[SerializeField]
	private UIArrows m_characterSelectArrows;

	[SerializeField]
	private GameObject m_challengeIndicator;

	[SerializeField]
	private Image m_challengeIndicatorSprite;

	[SerializeField]
	private Text m_challengeText;

	[SerializeField]
	private Sprite m_challengeIndicatorOn;

	[SerializeField]
	private Sprite m_challengeIndicatorOff;

	[SerializeField]
	private Texture2D m_seasonalPromptImage;

	[SerializeField]
	private GameObject m_challengeEffects;

	[SerializeField]
	private UIAlphaPulse[] m_challengePulses;

	[SerializeField]
	private UITimeTillPrizeWheel m_prizeWheelTimer;

	[SerializeField]
	private Text m_timerText;

	[SerializeField]
	private UIArrows m_prizeWheelArrows;

	[SerializeField]
	private GameObject m_pachinkoHint;

	[SerializeField]
	private GameObject m_nameGroup;

	[SerializeField]
	private GameObject m_hatButtonHolder;

	[SerializeField]
	private Text m_characterName;

	/// <summary>
	/// Particle name spawned under the prize button by OnNewPrizes.
	/// </summary>
	[SerializeField]
	private string m_newPrizeEffect = "newPrizeEffect";

	[SerializeField]
	private string m_appearSound = "characterRollover";

	/// <summary>
	/// Starts true so the first DisableButtons call takes effect; both button methods only act when
	/// this flag differs from the wanted state.
	/// </summary>
	private bool m_buttonsActivated = true;

	/// <summary>
	/// Free-pachinko state from the previous SetUpPrizesButton call, used to choose between
	/// starting and looping the glow.
	/// </summary>
	private bool m_hadFreePachinkoPrev;

	/// <summary>
	/// Affordability seen by the previous check; seeded in Init and updated only when the afford
	/// branch of SetUpPrizesButton runs.
	/// </summary>
	private bool m_canAffordPachinkoPrev;

	/// <summary>
	/// When set, the next coin update animates from the previous total; OnTitleSettled clears it.
	/// </summary>
	private bool m_countUpCoins;

	/// <summary>
	/// Written by SetupEventButtons; EnableButtons reads it so the event button is only made
	/// interactable when events are available.
	/// </summary>
	private bool m_eventButtonActivated;

	private const float m_frenzyIntroTime = 3f;

	[SerializeField]
	private Text m_coinMultiplierText;

	/// <summary>
	/// Seconds until Update next checks for news; reset to 1 after each check.
	/// </summary>
	private float m_newsCheckTimer = 1f;

	private int m_titleSettleCounter;

	private const int FEEDBACK_INTERVAL = 50;

	public UIScreen GameServicesScreen => m_gameServicesScreen;

	public UIArrows CharacterSelectArrows => m_characterSelectArrows;

	public UIArrows PrizeWheelArrows => m_prizeWheelArrows;

	public GameObject PachinkoHint => m_pachinkoHint;

	public GameObject NameGroup => m_nameGroup;

	public Text CharacterName => m_characterName;

	public void SetCountUpCoins()
	{
		m_countUpCoins = true;
	}

	/// <summary>
	/// Must run before the screen is used, since it both subscribes the handlers and seeds the
	/// initial theme, affordability flag and default event icon.
	/// </summary>
	internal void Init()
	{
		StringTable.OnSetLanguage += OnSetLanguage;
		Game.Offers.OnNewPrizes += OnNewPrizes;
		m_canAffordPachinkoPrev = Game.Offers.CanAffordPachinko();
		Game.Offers.OnOfferCompleted += OnOfferComplete;
		m_pachinkoHint.SetActive(value: false);
		m_nameGroup.SetActive(value: false);
		Game.Inventory.OnThemeChangedAction += OnThemeChanged;
		// Applies the current theme now, because the subscription only catches later changes.
		OnThemeChanged(Game.Inventory.CurrentTheme);
		Game.LiveEvents.OnLiveEventUpdated += OnEventUpdated;
		Game.LiveEvents.OnNewLiveEvent += OnNewEvent;
		Game.LiveEvents.OnEventOver += OnEventOver;
		Game.GameServicesNative.OnLoginError += OnLoginError;
		Game.Inventory.OnCurrenciesUpdated += OnCurrenciesUpdated;
		m_collectable.sprite = Game.UI.DefaultEventIcon;
		// The shadow copy of the icon stays off until a live event supplies its own icon.
		m_collectableShadow.gameObject.SetActive(value: false);
	}

	private void OnSetLanguage(string langCode)
	{
		if (m_logoSubtitle != null)
		{
			m_logoSubtitle.gameObject.SetActive(langCode.CompareCaseInsensitive("ja"));
		}
	}

	/// <summary>
	/// Refreshes every currency-driven label. A pending gift dialog appears only while this screen
	/// is visible.
	/// </summary>
	private void OnCurrenciesUpdated()
	{
		UpdateCollectableCount();
		UpdateTotalCoins();
		UpdateBonuses();
		if (IsShowing() && NeedsGiftPrompt())
		{
			ShowGiftPrompt();
		}
	}

	/// <summary>
	/// True when no dialog is open and either no player exists or the player is on the start node.
	/// </summary>
	private static bool CanShowDialog()
	{
		return !Game.UI.Dialog.IsShowingDialog() && (Game.Player == null || Game.Player.IsOnStartNode());
	}

	private void OnNewEvent()
	{
		if (CanShowDialog() && Game.State.NormalMode)
		{
			Game.LiveEvents.TriggerEventPrompts(false);
			if (Game.LiveEvents.IsFrenzyEvent())
			{
				// A frenzy may already be running when the event arrives, so the layout follows
				// its current state.
				ShowFrenzy(Game.LiveEvents.IsFrenzyActive());
			}
		}
	}

	/// <summary>
	/// Puts the timer back to the prize-wheel countdown, shown in hours down to seconds, once an
	/// event ends.
	/// </summary>
	private void OnEventOver()
	{
		m_timerText.SetLocalisionTerm("GAME/LUCKY_SLING");
		m_prizeWheelTimer.SetCurrentTimerType(UITimerText.TIMER_TYPE.PRIZE_WHEEL, ExtensionsStringBuilder.TimerComponent.SECONDS, ExtensionsStringBuilder.TimerComponent.HOURS);
		UpdateBonuses();
	}

	/// <summary>
	/// Runs for every live-event update, even when the screen is hidden, so icons and the coin
	/// multiplier stay current. Prompts are skipped on the start-up update.
	/// </summary>
	private void OnEventUpdated(bool onStartUp)
	{
		if (IsShowing())
		{
			if (!onStartUp && CanShowDialog())
			{
				Game.LiveEvents.TriggerEventPrompts(false);
			}
			SetupEventButtons();
			UpdateEventNotification();
		}
		if (Game.LiveEvents.IsEventLive())
		{
			Sprite eventIcon = Game.LiveEvents.GetEventIcon();
			m_collectable.sprite = eventIcon;
			m_collectableShadow.gameObject.SetActive(value: true);
			m_collectableShadow.sprite = eventIcon;
			// The event colour replaces the theme's subtle button colour while an event is live.
			m_eventButton.SetStickerColor(Game.LiveEvents.GetEventColor());
			if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.IAP_COIN_BONUS, out var output))
			{
				m_coinMultiplierText.gameObject.SetActive(value: true);
				// For example, a modifier output of 2 shows "x2".
				m_coinMultiplierText.text = "x" + output;
			}
			else
			{
				m_coinMultiplierText.gameObject.SetActive(value: false);
			}
			if (Game.LiveEvents.IsFrenzyActive())
			{
				m_frenzyIcon.sprite = eventIcon;
				m_frenzyIconShadow.sprite = eventIcon;
				// The scoreboard is hidden while a frenzy is active.
				Game.UI.Scoreboard.Hide();
			}
		}
		else
		{
			m_collectable.sprite = Game.UI.DefaultEventIcon;
			m_collectableShadow.gameObject.SetActive(value: false);
			m_eventButton.SetStickerColor(Game.Inventory.CurrentTheme.GetButtonColor(ThemeTemplate.ButtonColorType.SUBTLE));
			m_coinMultiplierText.gameObject.SetActive(value: false);
		}
		UpdateCollectableCount();
		if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.INFINITE_BOOST))
		{
			// With infinite boost and no head starts left, one head start is awarded before the
			// toggle is forced on. The count label then shows the infinity term in place of a
			// number.
			if (Game.Inventory.GetBonusCount(GameBonus.HEAD_START) == 0)
			{
				Game.Inventory.AwardNonCharacterPrize(NonCharacterPrizes.HEAD_START, 1);
			}
			m_logoSuperSling.gameObject.SetActive(value: true);
			m_charactersHolder.anchoredPosition = new Vector2(250f, -98f);
			m_headStartToggle.value = 1f;
			Game.Inventory.SetHeadStartEnabled(isEnabled: true);
			Game.Level.HeadStartLevelEffect.StartEffect();
			m_superSlingCount.text = StringTable.Localise("GAME/INFINITY_SYMBOL");
		}
	}

	public void UpdateEventNotification()
	{
		// The announcement badge shows only in normal mode.
		m_eventNotification.SetActive(Game.LiveEvents.NeedToShowAnnounce() && Game.State.NormalMode);
	}

	private void OnLoginError(string error)
	{
		// The error text is inserted into the localised message. The dialog therefore localises
		// only the title and buttons.
		string msg = string.Format(StringTable.Localise("GAME/ERROR_LOGGING_IN_GPGS_MSG"), error);
		UIResourceTextures.KongSprites spriteAtlasName = UIResourceTextures.KongSprites.stickerMonkeyHurt;
		Texture2D texture = UIResourceTextures.GetResourceSprite(UIResourceTextures.Texture.googlePlayLoginHelp).texture;
		Game.UI.Dialog.ShowDialog("GAME/ERROR_LOGGING_IN_TITLE", msg, OnLoginErrorButtonPress, "GAME/OK", null, null, UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS, persistOnStateChange: false, UIResourceTextures.GetKongSprite(spriteAtlasName), texture);
	}

	private void OnLoginErrorButtonPress(UIDialog.ButtonPressed button)
	{
	}

	/// <summary>
	/// Unless gameplay is running, the camera moves to the right-hand offset. It cuts straight
	/// there when the current state's settle condition is already met.
	/// </summary>
	public override void Show()
	{
		base.Show();
		if (!Game.State.IsPlaying)
		{
			Game.Camera.SetupPassageOffset(GameCamera.OffsetType.RIGHT, Game.State.CurrentState.SettleConditionMet());
		}
		// Coins earned while the screen was hidden are counted up now.
		if (m_countUpCoins)
		{
			TallyCoins(Game.Inventory.TotalCoins);
		}
		ShowFrenzy(Game.LiveEvents.IsFrenzyActive());
	}

	/// <summary>
	/// Hides the passage and, outside gameplay, snaps the camera back to the normal offset.
	/// </summary>
	public override void Hide()
	{
		base.Hide();
		Game.Level.ShowPassage(show: false);
		if (!Game.State.IsPlaying)
		{
			Game.Camera.SetupPassageOffset(GameCamera.OffsetType.NORMAL, fastCut: true);
		}
	}

	private void OnThemeChanged(ThemeTemplate theme)
	{
		m_logoMain.sprite = theme.GetLoadedResources().m_logo;
		m_logoPrizeWheelSprite.sprite = theme.GetLoadedResources().m_logoLuckySling;
	}

	/// <summary>
	/// A successful offer tallies at once if the screen is in the active hierarchy. Otherwise the
	/// tally is deferred to the next Show through m_countUpCoins.
	/// </summary>
	private void OnOfferComplete(bool success, OfferManager.OfferBase offer)
	{
		if (success)
		{
			if (base.gameObject.activeInHierarchy)
			{
				TallyCoins(Game.Inventory.TotalCoins);
			}
			else
			{
				SetCountUpCoins();
			}
		}
	}

	/// <summary>
	/// Sets the new target; the tally animation starts only when the widget reports a difference to
	/// count.
	/// </summary>
	public void TallyCoins(int newTotal)
	{
		m_coins.SetTargetValue(newTotal);
		if (m_coins.NeedsToTally())
		{
			m_coins.StartTally(Game.UI.CoinPurchaseTiming, null);
		}
	}

	/// <summary>
	/// Called before the title settles: it refreshes coins, the new-prize label, bonuses, the
	/// head-start slider and the collectable count. OnTitleSettled does the rest.
	/// </summary>
	public void OnHeadingToTitle()
	{
		UpdateTotalCoins();
		SetUpPrizesButtonPreSettle();
		UpdateBonuses();
		m_headStartToggle.value = ((!Game.Inventory.IsHeadStartEnabled()) ? 0 : 1);
		UpdateCollectableCount();
	}

	/// <summary>
	/// The count's parent object is shown only when the event supplies non-empty text; otherwise
	/// the whole counter is hidden.
	/// </summary>
	public void UpdateCollectableCount()
	{
		if (Game.LiveEvents.ShouldShowCollectibleCount())
		{
			string collectibleCounterText = Game.LiveEvents.GetCollectibleCounterText();
			m_collectableCount.transform.parent.gameObject.SetActive(collectibleCounterText.NotNullOrEmpty());
			if (collectibleCounterText.NotNullOrEmpty() && m_collectableCount != null)
			{
				m_collectableCount.text = collectibleCounterText;
			}
		}
		else
		{
			m_collectableCount.transform.parent.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// With m_countUpCoins set, the previous total is passed with the new one, leaving a difference
	/// for the tally to show. Otherwise both arguments are the current total.
	/// </summary>
	private void UpdateTotalCoins()
	{
		if (m_countUpCoins)
		{
			m_coins.SetTargetValue(Game.Inventory.TotalCoins, Game.Inventory.TotalCoinsPrev);
		}
		else
		{
			m_coins.SetTargetValue(Game.Inventory.TotalCoins, Game.Inventory.TotalCoins);
		}
	}

	/// <summary>
	/// bonusCount is read before any infinite-boost award, so the logo check below can use the
	/// pre-award count.
	/// </summary>
	private void UpdateBonuses()
	{
		int bonusCount = Game.Inventory.GetBonusCount(GameBonus.HEAD_START);
		if (m_superSlingCount.NotNull())
		{
			if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.INFINITE_BOOST))
			{
				if (Game.Inventory.GetBonusCount(GameBonus.HEAD_START) == 0)
				{
					Game.Inventory.AwardNonCharacterPrize(NonCharacterPrizes.HEAD_START, 1);
					m_logoSuperSling.gameObject.SetActive(value: true);
					m_charactersHolder.anchoredPosition = new Vector2(250f, -98f);
					m_headStartToggle.value = 1f;
					Game.Inventory.SetHeadStartEnabled(isEnabled: true);
					Game.Level.HeadStartLevelEffect.StartEffect();
				}
				m_superSlingCount.text = StringTable.Localise("GAME/INFINITY_SYMBOL");
			}
			else if (m_superSlingCount.text != bonusCount.ToString())
			{
				m_superSlingCount.text = bonusCount.ToString();
			}
		}
		// With infinite boost active the layout is left to the boost code. Otherwise the logo
		// shows when at least one head start is owned, and the characters holder moves down to y
		// -98 while it is visible, or back up to y 2.5.
		if (m_logoSuperSling.NotNull() && !Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.INFINITE_BOOST))
		{
			m_logoSuperSling.gameObject.SetActive(bonusCount > 0);
			if (m_logoSuperSling.activeSelf)
			{
				m_charactersHolder.anchoredPosition = new Vector2(250f, -98f);
			}
			else
			{
				m_charactersHolder.anchoredPosition = new Vector2(250f, 2.5f);
			}
		}
	}

	/// <summary>
	/// Opens options and hides the level and player through the HideEntities callback; ShowEntities
	/// is the counterpart that sets InMenus back to false.
	/// </summary>
	public void OnOptions()
	{
		Game.UI.SwitchScreen(this, Game.UI.Options, HideEntities);
		Game.UI.InMenus = true;
	}

	public void OnShowEvent()
	{
		Game.LiveEvents.TriggerEventPrompts(true);
	}

	public void ShowEntities()
	{
		Game.Level.Show();
		Game.Level.HeadStartLevelEffect.StartEffect();
		Game.UI.InMenus = false;
		if (Game.Player.NotNull())
		{
			Game.Player.Show();
		}
	}

	private void HideEntities()
	{
		if (Game.Player)
		{
			Game.Player.Hide();
		}
		Game.Level.Hide();
		Game.Level.HeadStartLevelEffect.StopEffectImmediately();
	}

	/// <summary>
	/// The event button is enabled only when the player is ready for events and the state is
	/// "IN_GAME". A live non-frenzy event without the PRIZE_WHEEL_TIME modifier makes the shared
	/// timer count to the event end, shown in days down to seconds. Otherwise the timer counts to
	/// the prize wheel, in hours down to seconds.
	/// </summary>
	public void SetupEventButtons()
	{
		if (Game.LiveEvents.IsPlayerReadyForEvents() && Game.State.CurrentStateID == "IN_GAME")
		{
			if (Game.LiveEvents.IsEventLive() && !Game.LiveEvents.IsFrenzyEvent() && !Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.PRIZE_WHEEL_TIME))
			{
				m_timerText.SetLocalisionTerm("GAME/LIVE_EVENT_ENDS");
				m_prizeWheelTimer.SetCurrentTimerType(UITimerText.TIMER_TYPE.EVENTS, ExtensionsStringBuilder.TimerComponent.SECONDS, ExtensionsStringBuilder.TimerComponent.DAYS);
			}
			else
			{
				m_timerText.SetLocalisionTerm("GAME/LUCKY_SLING");
				m_prizeWheelTimer.SetCurrentTimerType(UITimerText.TIMER_TYPE.PRIZE_WHEEL, ExtensionsStringBuilder.TimerComponent.SECONDS, ExtensionsStringBuilder.TimerComponent.HOURS);
			}
			m_eventButtonActivated = true;
		}
		else
		{
			m_eventButtonActivated = false;
		}
		if (m_eventButtonActivated)
		{
			m_eventButton.EnableButton();
		}
		else
		{
			m_eventButton.DisableButton();
		}
	}

	/// <summary>
	/// The hat button shows only outside a frenzy, with a player present who has other hats
	/// available.
	/// </summary>
	private void SetupHatButton()
	{
		m_hatButtonHolder.SetActive(!Game.LiveEvents.IsFrenzyActive() && Game.Player != null && Game.Inventory.HasOtherHats(Game.Player.Template));
	}

	/// <summary>
	/// Switches between the normal title layout and the frenzy layout. The countdown and timer are
	/// always hidden here; DoFrenzyIntro and DoFrenzyStartTimer turn them on.
	/// </summary>
	public void ShowFrenzy(bool isFrenzy)
	{
		m_buttons.SetActive(!isFrenzy);
		SetupHatButton();
		m_frenzyHolder.SetActive(isFrenzy);
		m_frenzyCountdown.gameObject.SetActive(value: false);
		m_frenzyTimer.SetActive(value: false);
		m_frenzyIcon.sprite = Game.LiveEvents.GetEventIcon();
		m_frenzyTitle.text = Game.LiveEvents.GetTitle();
		m_challengeIndicator.SetActive(!isFrenzy);
		Game.Level.ShowPassage(!isFrenzy);
		if (isFrenzy)
		{
			Game.Camera.SetupPassageOffset(GameCamera.OffsetType.NORMAL, fastCut: false);
			// Entering a frenzy forces the "IN_GAME" state if another state is active.
			if (Game.State.CurrentStateID != "IN_GAME")
			{
				Game.State.SwitchState("IN_GAME");
			}
			EnableFrenzyArrows(animate: true);
			Game.Level.HeadStartLevelEffect.StopEffect();
		}
	}

	/// <summary>
	/// Starts the countdown chain: READY now, then DoFrenzyReady, DoFrenzySet and DoFrenzyGo one
	/// second apart, then DoFrenzyStartTimer a second after GO. Arrows stay still and input stays
	/// blocked until GO.
	/// </summary>
	public void DoFrenzyIntro()
	{
		Game.UI.Title.ShowFrenzy(isFrenzy: true);
		m_gameServices.transform.parent.gameObject.SetActive(value: false);
		m_challengeIndicator.SetActive(value: false);
		m_hatButtonHolder.SetActive(value: false);
		EnableFrenzyArrows(animate: false);
		LeanTween.delayedCall(1f, new Action(DoFrenzyReady));
		m_frenzyInputBlocker.SetActive(value: true);
		m_frenzyCountdown.gameObject.SetActive(value: true);
		m_frenzyCountdown.text = StringTable.Localise("GAME/READY");
		Game.LiveEvents.SetFrenzyStart();
	}

	private void DoFrenzyReady()
	{
		// Each step pops the text from 1.2 scale back to 1 over one second. The READY text set in
		// DoFrenzyIntro stays on screen here.
		LeanTween.scale(m_frenzyCountdown.gameObject, Vector3.one, 1f).setFrom(new Vector3(1.2f, 1.2f, 1f));
		Sound.Play("uiPachinkoNoPrize");
		LeanTween.delayedCall(1f, new Action(DoFrenzySet));
	}

	private void DoFrenzySet()
	{
		LeanTween.scale(m_frenzyCountdown.gameObject, Vector3.one, 1f).setFrom(new Vector3(1.2f, 1.2f, 1f));
		m_frenzyCountdown.text = StringTable.Localise("GAME/SET");
		Sound.Play("uiPachinkoNoPrize");
		LeanTween.delayedCall(1f, new Action(DoFrenzyGo));
	}

	private void DoFrenzyGo()
	{
		LeanTween.scale(m_frenzyCountdown.gameObject, Vector3.one, 1f).setFrom(new Vector3(1.2f, 1.2f, 1f));
		m_frenzyCountdown.text = StringTable.Localise("GAME/GO");
		Sound.Play("whistle");
		// Input and flashing arrows come back at GO.
		m_frenzyInputBlocker.SetActive(value: false);
		EnableFrenzyArrows(animate: true);
		Game.MusicManager.PlayMusic("songMain");
		LeanTween.delayedCall(1f, new Action(DoFrenzyStartTimer));
	}

	/// <summary>
	/// Resets the event's frenzy timer and swaps the countdown text for the timer display.
	/// </summary>
	public void DoFrenzyStartTimer()
	{
		Game.LiveEvents.ResetFrenzyTimer();
		m_frenzyCountdown.gameObject.SetActive(value: false);
		m_frenzyTimer.SetActive(value: true);
	}

	/// <summary>
	/// Passing true starts each arrow flashing at 0.5; passing false stops them.
	/// </summary>
	private void EnableFrenzyArrows(bool animate)
	{
		if (animate)
		{
			for (int i = 0; i < m_frenzyArrows.Length; i++)
			{
				m_frenzyArrows[i].StartFlashing(0.5f, includeOffStep: false);
			}
		}
		else
		{
			for (int j = 0; j < m_frenzyArrows.Length; j++)
			{
				m_frenzyArrows[j].StopFlashing();
			}
		}
	}

	/// <summary>
	/// Three seconds, the sum of the one-second delays from DoFrenzyIntro to GO.
	/// </summary>
	internal float GetFrenzyIntroTime()
	{
		return 3f;
	}

	/// <summary>
	/// Runs once the title has settled and does nothing during a frenzy. It sets up buttons, shows
	/// either the post-lucky-sling interstitial or at most one prompt, starts hints and the coin
	/// tally, and re-enables input. It also counts settles in m_titleSettleCounter.
	/// </summary>
	public void OnTitleSettled()
	{
		if (Game.LiveEvents.IsFrenzyActive())
		{
			return;
		}
		SetUpPrizesButton();
		SetupEventButtons();
		// The characters button needs more than one unlocked character; with exactly one, the
		// disabled placeholder shows.
		m_characters.transform.parent.gameObject.SetActive(Game.Inventory.UnlockedCharacters.Count > 1);
		m_charactersDisabled.SetActive(Game.Inventory.UnlockedCharacters.Count == 1);
		bool showPrizeButton = Game.Save.FirstTimeEvents.IsTutorialEventRegistered("firstPrizeWheel");
		m_prizes.transform.parent.gameObject.SetActive(showPrizeButton);
		m_prizesDisabled.SetActive(!showPrizeButton);
		// The lucky-sling interstitial takes priority. When it is shown, the prompt chain is
		// skipped for this settle.
		if (Game.State.IsComingFromLuckySling() && AdsDefines.ReadyToShowStaticAds() && ShouldShowInterstitials() && !Game.LiveEvents.NeedToShowIntro() && Game.AdManager.IsReadyToShowInterstitial("Interstitial_AfterLuckySling"))
		{
			Game.AdManager.ShowInterstitial("Interstitial_AfterLuckySling");
		}
		else if (Game.State.NormalMode)
		{
			HandlePrompts(showPrizeButton);
		}
		// Hint checks run 0.2 seconds later.
		LeanTween.delayedCall(0.2f, new Action(m_characterGlow.CheckHint));
		LeanTween.delayedCall(0.2f, new Action(m_hatGlow.CheckHint));
		if (m_coins.NeedsToTally())
		{
			m_coins.StartTally(Game.UI.CoinTallyProps, null);
		}
		Game.UI.CharacterSelect.Hide();
		Game.Level.CharSelect.ReleaseSession();
		if (!Game.UI.Dialog.IsShowingDialog() && Game.IsOnline() && Game.Player.NotNull() && Game.Player.IsAttached && !Game.Player.IsGrabbed && Game.Save.GetIntValue(GameSave.KeyInt.RATE_US_STATUS) == 3 && NativeUtils.IsTimeForRateUs())
		{
			NativeUtils.ShowRateAppDialog(Game.Instance.RateUsStrings);
		}
		if (Game.Stats.GetStatPersistent("sessions") > 0f)
		{
			Game.UI.Scoreboard.Show();
		}
		SetCharacterName();
		// Cleared after the tally has started, so later coin updates stop counting up.
		m_countUpCoins = false;
		if (Game.DailyChallengeManager.IsModeAccessible() && !Game.LiveEvents.IsFrenzyActive())
		{
			Game.Camera.SetCollisionMainTitle();
		}
		UpdateEventNotification();
		if (!Game.UI.InMenus)
		{
			Game.Level.HeadStartLevelEffect.StartEffect();
		}
		// Buttons are re-enabled unless the player is being grabbed.
		if (Game.Player.IsNull() || !Game.Player.IsGrabbed)
		{
			EnableButtons();
		}
		// Preloads an interstitial at prize-wheel time when the lucky-sling one is not ready yet.
		if (ShouldShowInterstitials() && !Game.AdManager.IsReadyToShowInterstitial("Interstitial_AfterLuckySling") && Game.Offers.IsPrizeWheelTime())
		{
			Game.AdManager.PrepareInterstitial();
		}
		GoogleSaveManager.SaveIfNeccessary();
		m_titleSettleCounter++;
	}

	/// <summary>
	/// The challenge indicator shows when challenge mode is accessible and no frenzy is running. It
	/// lights up only when the mode is enabled, ready and not yet completed; otherwise it uses the
	/// off sprite and disabled text colour, with effects and pulses off.
	/// </summary>
	public void SetupChallengeLight()
	{
		if (Game.DailyChallengeManager.IsModeAccessible() && !Game.LiveEvents.IsFrenzyActive())
		{
			m_challengeIndicator.SetActive(value: true);
			bool playable = Game.DailyChallengeManager.IsModeEnabled() && Game.DailyChallengeManager.IsModeReady() && !Game.DailyChallengeManager.IsCompleted();
			m_challengeIndicatorSprite.sprite = ((!playable) ? m_challengeIndicatorOff : m_challengeIndicatorOn);
			m_challengeText.color = ((!playable) ? UIDefines.CHALLENGE_DISABLED : Color.white);
			m_challengeEffects.SetActive(playable);
			for (int i = 0; i < m_challengePulses.Length; i++)
			{
				m_challengePulses[i].enabled = playable;
			}
		}
		else
		{
			m_challengeIndicator.SetActive(value: false);
		}
	}

	/// <summary>
	/// Shows at most one prompt per call, in fixed priority. The first-time pachinko hint comes
	/// first; if no dialog is already open, the customise intro, then event prompts, then the
	/// checks below in order. Reordering the chain changes which prompt the player sees first.
	/// </summary>
	private void HandlePrompts(bool showPrizeButton)
	{
		if (showPrizeButton && !Game.Save.FirstTimeEvents.IsTutorialEventRegistered("seenPachinko"))
		{
			m_pachinkoHint.SetActive(value: true);
		}
		else
		{
			m_pachinkoHint.SetActive(value: false);
			if (Game.UI.Dialog.IsShowingDialog())
			{
				return;
			}
			if (NeedsCustomizePrompt())
			{
				ShowCustomizePrompt();
			}
			else if (!Game.LiveEvents.TriggerEventPrompts(false))
			{
				if (Game.State.IsComingFromLuckySling() && NeedsNotificationsRequest() && Game.Offers.SupportsNotifications())
				{
					ShowNotificationsRequest();
				}
				else if (Game.Backend.IsTimeForFirstLoginPrompt())
				{
					Game.Backend.DoFirstLogin();
				}
				else if (NeedsGiftPrompt())
				{
					ShowGiftPrompt();
				}
				else if (NeedsReplayPrompt())
				{
					ShowReplaysPrompt();
				}
				else if (NeedsBundlePrompt())
				{
					ShowBundlePrompt();
				}
				else if (NeedsThemeBundlePrompt())
				{
					ShowThemeBundlePrompt();
				}
				else if (NeedsShareTheMealPrompt())
				{
					ShowShareTheMealPrompt();
				}
				else if (NeedsSharetheMealThankYouPrompt())
				{
					ShowShareTheMealThankYouPrompt();
				}
				else if (Game.Inventory.NeedsPachinkoSpecialPrompt())
				{
					ShowPachinkoSpecialPrompt();
				}
				else if (Game.Instance.News.IsImportantNewNews())
				{
					ShowNews();
				}
				else if (!Game.State.IsComingFromCharacterSelect() && ShouldShowInterstitials() && NeedsInterstitialAd() && Game.AdManager.IsReadyToShowInterstitial("Interstitial_MainMenu"))
				{
					Game.AdManager.ShowInterstitial("Interstitial_MainMenu");
				}
			}
		}
	}

	/// <summary>
	/// Needs both a pending gift and a backend connection.
	/// </summary>
	private static bool NeedsGiftPrompt()
	{
		return Game.Inventory.GetPendingGift() != null && Game.Backend.IsConnected();
	}

	/// <summary>
	/// The gift is applied only when the player acknowledges it, in OnAcknowledgeGift.
	/// </summary>
	private void ShowGiftPrompt()
	{
		BackendManager.CloudGiftInfo pendingGift = Game.Inventory.GetPendingGift();
		if (pendingGift.NotNull())
		{
			Game.UI.Dialog.ShowDialogOk("GAME/CLOUD_INV_GIFT_TITLE", pendingGift.GetDescription(), OnAcknowledgeGift, UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS);
		}
	}

	private void OnAcknowledgeGift(UIDialog.ButtonPressed obj)
	{
		Game.Inventory.ApplyCloudGift();
		UpdateBonuses();
		UpdateTotalCoins();
	}

	private void ShowPachinkoSpecialPrompt()
	{
		Game.UI.Dialog.ShowDialogOk(PachinkoSpecialDefines.SPECIAL_PACHINKO_PROMPT_TITLE, PachinkoSpecialDefines.SPECIAL_PACHINKO_PROMPT_MSG, OnSpecialPachinkoPromptMsgOk, UIDialog.LocaliseFlags.ALL, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyCurious));
	}

	private void ShowNews()
	{
		// The title is localised here, so only the buttons are marked for localisation. With a
		// link, a second OK button is added beside the check-it button.
		NewsClient.NewsUpdate.LocalNews news = Game.Instance.News.GetNews();
		Sprite sticker = null;
		if (Game.Instance.News.GetSticker().NotNull())
		{
			sticker = UIResourceTextures.GetKongSprite(Game.Instance.News.GetSticker());
		}
		if (news.url.NotNullOrEmpty())
		{
			Game.UI.Dialog.ShowDialog(StringTable.Localise(TermDefines.NEWS_TITLE), news.txt, OnNewsPromptWithLink, TermDefines.NEWS_CHECK_IT, "GAME/OK", null, UIDialog.LocaliseFlags.BUTTONS, persistOnStateChange: false, sticker, Game.Instance.News.NewsImage);
		}
		else
		{
			Game.UI.Dialog.ShowDialog(StringTable.Localise(TermDefines.NEWS_TITLE), news.txt, OnNewsPromptWithNoLink, "GAME/OK", null, null, UIDialog.LocaliseFlags.BUTTONS, persistOnStateChange: false, sticker, Game.Instance.News.NewsImage);
		}
	}

	private void OnNewsPromptWithNoLink(UIDialog.ButtonPressed obj)
	{
		Game.Instance.News.Acknowledge();
	}

	/// <summary>
	/// BUTTON_0 is the check-it button and follows the link; the news is acknowledged whichever
	/// button was pressed.
	/// </summary>
	private void OnNewsPromptWithLink(UIDialog.ButtonPressed obj)
	{
		switch (obj)
		{
		case UIDialog.ButtonPressed.BUTTON_0:
			ExecuteNewsLink();
			break;
		case UIDialog.ButtonPressed.BUTTON_1:
		case UIDialog.ButtonPressed.BUTTON_2:
			break;
		}
		Game.Instance.News.Acknowledge();
	}

	/// <summary>
	/// A url beginning "sling:" is an in-game command split on '.'. For example "sling:setTheme.x"
	/// gives ["setTheme","x"] and applies theme x only if it is unlocked, while
	/// "sling:openPurchases" opens the purchases screen. Any other url goes to NativeUtils.OpenUrl
	/// with url2.
	/// </summary>
	private static void ExecuteNewsLink()
	{
		NewsClient.NewsUpdate.LocalNews news = Game.Instance.News.GetNews();
		if (!news.url.NotNullOrEmpty())
		{
			return;
		}
		if (news.url.Substring(0, "sling:".Length) == "sling:")
		{
			string[] array = news.url.Substring("sling:".Length).Split('.');
			if (array.Length > 0)
			{
				string text = array[0];
				if (!(text == "setTheme"))
				{
					if (text == "openPurchases")
					{
						TeltaVanAnalytics.TrackIAPEntryPoint("NEWS_POST");
						Game.UI.ShowPurchases(promptIfNotReady: false, Game.UI.Title);
					}
				}
				else if (array.Length > 1 && Game.Inventory.IsThemeUnlocked(array[1]))
				{
					Game.Inventory.SetTheme(array[1]);
				}
			}
		}
		else
		{
			NativeUtils.OpenUrl(news.url, news.url2);
		}
	}

	private void OnSpecialPachinkoPromptMsgOk(UIDialog.ButtonPressed button)
	{
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("pachinkoSpecial");
	}

	/// <summary>
	/// Outside prize-wheel mode, when coming from the lucky sling or after at least one contiguous
	/// session, and only when more than one minute has passed since the last ad closed.
	/// </summary>
	private static bool NeedsInterstitialAd()
	{
		if (!Game.State.PrizeWheelMode && (Game.State.IsComingFromLuckySling() || Game.Stats.GetStatPersistent("sessionsContiguous") > 0f))
		{
			return Game.AdManager.GetTimeSinceLastAdClose().TotalMinutes > 1.0;
		}
		return false;
	}

	/// <summary>
	/// Requires static ads to be ready and the player not to be a spender.
	/// </summary>
	private bool ShouldShowInterstitials()
	{
		return AdsDefines.ReadyToShowStaticAds() && AdsDefines.IsNotASpender();
	}

	private void ShowReplaysPrompt()
	{
		Game.UI.Dialog.ShowDialog("GAME/REPLAYS", "GAME/REPLAY_PROMPT_MSG", OnReplayRequestDialog, "GAME/REPLAY_PROMPT_ENABLE", "GAME/NOT_NOW", null, UIDialog.LocaliseFlags.ALL);
	}

	private void OnReplayRequestDialog(UIDialog.ButtonPressed button)
	{
		if (button == UIDialog.ButtonPressed.BUTTON_0)
		{
			Replays.SetReplaysEnabled(enabled: true);
		}
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("replaysPrompt");
	}

	/// <summary>
	/// Asks once, after at least 10 sessions, if recording is available and not already enabled.
	/// Answering registers "replaysPrompt" so the prompt does not repeat.
	/// </summary>
	private bool NeedsReplayPrompt()
	{
		if (!Replays.IsRecordingAvailable() || Replays.IsGameplayRecordingEnabled() || Game.Save.FirstTimeEvents.IsTutorialEventRegistered("replaysPrompt"))
		{
			return false;
		}
		if (Game.Stats.GetStatPersistent("sessions") < 10f)
		{
			return false;
		}
		return true;
	}

	private bool NeedsCustomizePrompt()
	{
		bool result = Game.CustomCharacters.NeedToDoCustomIntro();
		return result;
	}

	/// <summary>
	/// Requires magicOrb to be locked, including trials, the prompt not seen before, more than one
	/// contiguous session, at least 7 unlocked characters and more than one prize refresh.
	/// </summary>
	private bool NeedsBundlePrompt()
	{
		if (!Game.Inventory.IsCharacterUnlocked("magicOrb", includeTrialCharacters: true) && !Game.Save.FirstTimeEvents.IsTutorialEventRegistered("bundlePrompt") && Game.Stats.GetStatPersistent("sessionsContiguous") > 1f && Game.Inventory.UnlockedCharacters.Count >= 7)
		{
			return Game.Stats.GetStatPersistent("prizeRefreshCount") > 1f;
		}
		return false;
	}

	private bool NeedsShareTheMealPrompt()
	{
		return BackendManager.ShouldShowEarthKong && !Game.Inventory.IsCharacterUnlocked("earth", includeTrialCharacters: true) && !Game.Save.FirstTimeEvents.IsTutorialEventRegistered("shareTheMealPrompt");
	}

	private bool NeedsSharetheMealThankYouPrompt()
	{
		return BackendManager.ShouldShowEarthKong && Game.Inventory.IsCharacterUnlocked("earth", includeTrialCharacters: true) && !Game.Save.FirstTimeEvents.IsTutorialEventRegistered("shareTheMealThanksPrompt");
	}

	/// <summary>
	/// Every threshold must pass. With 24 sessions it returns false, even when the
	/// contiguous-session and prize-refresh counts are above 3.
	/// </summary>
	private bool NeedsThemeBundlePrompt()
	{
		if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered("themeBundlePrompt"))
		{
			return false;
		}
		if (Game.Stats.GetStatPersistent("sessionsContiguous") <= 3f)
		{
			return false;
		}
		if (Game.Stats.GetStatPersistent("prizeRefreshCount") <= 3f)
		{
			return false;
		}
		if (Game.Stats.GetStatPersistent("sessions") < 25f)
		{
			return false;
		}
		if (!Game.Offers.GetThemeBundle().IsOfferValid())
		{
			return false;
		}
		return true;
	}

	private void ShowCustomizePrompt()
	{
		Game.UI.Dialog.ShowDialog("GAME/CUSTOMIZE_INTRO_HINT_TITLE", "GAME/CUSTOMIZE_INTRO_HINT_1", OnCustomizePromptDialog, "GAME/CHECK_IT_OUT", null, null, UIDialog.LocaliseFlags.ALL, persistOnStateChange: false, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyCurious));
	}

	/// <summary>
	/// The dialog is skipped when no bundle is returned.
	/// </summary>
	private void ShowBundlePrompt()
	{
		OfferManager.OfferBundle randomBundle = Game.Offers.GetRandomBundle();
		if (randomBundle.NotNull())
		{
			Game.UI.Dialog.ShowDialog("GAME/MAGIC_ORB_COMBO", "GAME/BUNDLE_PROMPT_MSG", OnBundlePromptDialog, "GAME/CHECK_IT_OUT", null, null, UIDialog.LocaliseFlags.ALL, persistOnStateChange: false, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyFriendly));
		}
	}

	private void ShowShareTheMealPrompt()
	{
		OfferManager.OfferBundle earthBundle = Game.Offers.GetEarthBundle();
		if (earthBundle.NotNull())
		{
			Game.UI.Dialog.ShowDialog("GAME/EARTH_COMBO", "GAME/EARTH_COMBO_MESSAGE_GOOGLE", OnEarthBundlePromptDialog, "GAME/CHECK_IT_OUT", null, null, UIDialog.LocaliseFlags.ALL, persistOnStateChange: false, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerShareTheMeal));
		}
	}

	private void ShowShareTheMealThankYouPrompt()
	{
		OfferManager.OfferBundle earthBundle = Game.Offers.GetEarthBundle();
		if (earthBundle.NotNull())
		{
			Game.UI.Dialog.ShowDialog("GAME/EARTH_COMBO", "GAME/EARTH_COMBO_THANKS", OnEarthBundleThankYouPromptDialog, "GAME/OK", null, null, UIDialog.LocaliseFlags.ALL, persistOnStateChange: false, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerShareTheMeal));
		}
	}

	private void ShowThemeBundlePrompt()
	{
		OfferManager.ThemeOffer themeBundle = Game.Offers.GetThemeBundle();
		if (themeBundle.NotNull())
		{
			Game.UI.Dialog.ShowDialog("THEME/BUNDLE", "THEME/BUNDLE_PROMPT_MSG", OnThemeBundlePromptDialog, "GAME/CHECK_IT_OUT", null, null, UIDialog.LocaliseFlags.ALL, persistOnStateChange: false, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyFriendly));
		}
	}

	/// <summary>
	/// Each bundle callback registers its tutorial event first, so the prompt is shown once
	/// whichever button is pressed. BUTTON_0 opens character select at the matching page.
	/// </summary>
	private void OnThemeBundlePromptDialog(UIDialog.ButtonPressed button)
	{
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("themeBundlePrompt");
		if (button == UIDialog.ButtonPressed.BUTTON_0)
		{
			Game.UI.CharacterSelect.SetSkipToThemeBundle();
			Game.UI.ToCharacterSelect();
		}
	}

	private void OnBundlePromptDialog(UIDialog.ButtonPressed button)
	{
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("bundlePrompt");
		if (button == UIDialog.ButtonPressed.BUTTON_0)
		{
			Game.Level.CharSelect.SetSkipToPremium(true);
			Game.UI.ToCharacterSelect();
		}
	}

	private void OnEarthBundlePromptDialog(UIDialog.ButtonPressed button)
	{
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("shareTheMealPrompt");
		if (button == UIDialog.ButtonPressed.BUTTON_0)
		{
			Game.Level.CharSelect.SetSkipToEarthBundle(true);
			Game.UI.ToCharacterSelect();
		}
	}

	private void OnEarthBundleThankYouPromptDialog(UIDialog.ButtonPressed button)
	{
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("shareTheMealThanksPrompt");
	}

	private void OnCustomizePromptDialog(UIDialog.ButtonPressed button)
	{
		if (button == UIDialog.ButtonPressed.BUTTON_0)
		{
			Game.Level.CharSelect.SetSkipToCustom(true);
			Game.UI.ToCharacterSelect();
		}
	}

	private void OnPressedFeedback(UIDialog.ButtonPressed button)
	{
		if (button == UIDialog.ButtonPressed.BUTTON_0)
		{
			Game.OpenFeedbackPage();
		}
	}

	public void OnShowGameServices()
	{
		m_gameServicesScreen.Show();
	}

	public void OnClickedCharacterSelect()
	{
		Game.UI.ToCharacterSelect();
	}

	/// <summary>
	/// Checks for news about once a second while the player is on the start node in normal mode.
	/// The timer keeps running below zero while those conditions fail, so the check fires on the
	/// first frame they hold. Important news opens a dialog if none is open; otherwise only the
	/// badge is updated.
	/// </summary>
	private void Update()
	{
		m_newsCheckTimer -= Time.deltaTime;
		if (m_newsCheckTimer < 0f && Game.State.NormalMode && Game.State.IsReady && Game.Player.NotNull() && Game.Player.IsOnStartNode() && m_newsNotification.NotNull())
		{
			m_newsCheckTimer = 1f;
			if (Game.Instance.News.IsImportantNewNews() && !Game.UI.Dialog.IsShowingDialog())
			{
				ShowNews();
			}
			else
			{
				m_newsNotification.SetActive(Game.Instance.News.IsNewNews());
			}
		}
	}

	/// <summary>
	/// Custom characters show their stored name; others use their localised display name. The hat
	/// button is refreshed with the name.
	/// </summary>
	public void SetCharacterName()
	{
		if (Game.Player != null)
		{
			m_nameGroup.SetActive(value: true);
			if (Game.Player.Template.IsCustom)
			{
				m_characterName.text = Game.Player.Template.GetCustomDefinition().name;
			}
			else
			{
				m_characterName.SetLocalisionTerm(Game.Player.Template.DisplayName);
			}
			SetupHatButton();
		}
	}

	public void OnPachinko()
	{
		Game.UI.SwitchScreen(this, Game.UI.Pachinko, Game.UI.ToPachinkoChangeover);
	}

	/// <summary>
	/// Acts only after the settle condition is met and "mainTutorial" is registered, and only if
	/// buttons are currently disabled.
	/// </summary>
	public void EnableButtons()
	{
		if (Game.State.CurrentState.SettleConditionMet() && Game.Save.FirstTimeEvents.IsTutorialEventRegistered("mainTutorial") && !m_buttonsActivated)
		{
			m_options.interactable = true;
			m_prizes.interactable = true;
			m_characters.interactable = true;
			m_purchases.interactable = true;
			m_hatCycle.interactable = true;
			m_gameServices.interactable = true;
			m_headStartToggle.interactable = true;
			m_challengeButton.interactable = true;
			if (m_eventButtonActivated)
			{
				m_eventButton.interactable = true;
			}
			m_buttonsActivated = true;
		}
	}

	/// <summary>
	/// Acts only after "mainTutorial" is registered and only when buttons are enabled. It always
	/// disables the event button too.
	/// </summary>
	public void DisableButtons(bool withSound = true)
	{
		if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered("mainTutorial") && m_buttonsActivated)
		{
			m_options.interactable = false;
			m_prizes.interactable = false;
			m_characters.interactable = false;
			m_purchases.interactable = false;
			m_hatCycle.interactable = false;
			m_gameServices.interactable = false;
			m_headStartToggle.interactable = false;
			m_challengeButton.interactable = false;
			m_eventButton.interactable = false;
			m_buttonsActivated = false;
		}
	}

	/// <summary>
	/// Ignored while the screen is outside the active hierarchy. Otherwise it refreshes the prize
	/// button and plays the new-prize effect 0.42 units below it.
	/// </summary>
	private void OnNewPrizes()
	{
		if (base.gameObject.activeInHierarchy)
		{
			SetUpPrizesButtonPreSettle();
			SetUpPrizesButton();
			Game.Entities.SpawnParticle(m_newPrizeEffect, new Vector3(m_prizes.transform.position.x, m_prizes.transform.position.y - 0.42f, 0f));
			Sound.Play(m_appearSound);
		}
	}

	/// <summary>
	/// "New prize in" shows only when no prizes are available and some characters remain unwon.
	/// </summary>
	private void SetUpPrizesButtonPreSettle()
	{
		int numPrizesAvailable = Game.Offers.NumPrizesAvailable;
		if (numPrizesAvailable > 0)
		{
			m_newPrizes.gameObject.SetActive(value: false);
		}
		else if (!Game.Inventory.AllCharactersWon())
		{
			m_newPrizes.SetLocalisionTerm("GAME/NEW_PRIZE_IN");
			m_newPrizes.gameObject.SetActive(value: true);
		}
		else
		{
			m_newPrizes.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Does nothing if the screen object is inactive. A free spin takes priority over an affordable
	/// paid spin. The glow restarts when the state has just turned on and loops when it was already
	/// on.
	/// </summary>
	private void SetUpPrizesButton()
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		if (Game.Offers.HasFreePachinko)
		{
			ShowAttractGlow();
			if (!m_hadFreePachinkoPrev)
			{
				m_prizeGlow.StartGlow();
			}
			else
			{
				m_prizeGlow.LoopGlow();
			}
		}
		else if (Game.Offers.CanAffordPachinko() && Game.Offers.NumPrizesAvailable > 0)
		{
			ShowAttractGlow();
			if (!m_canAffordPachinkoPrev)
			{
				m_prizeGlow.StartGlow();
			}
			else
			{
				m_prizeGlow.LoopGlow();
			}
			m_canAffordPachinkoPrev = Game.Offers.CanAffordPachinko();
		}
		else
		{
			HideAttractGlow();
		}
		m_hadFreePachinkoPrev = Game.Offers.HasFreePachinko;
	}

	/// <summary>
	/// Ignored during a frenzy; the tutorial replaces the normal and game-services buttons while
	/// shown.
	/// </summary>
	public void ShowTutorial(bool show = true)
	{
		if (!Game.LiveEvents.IsFrenzyActive())
		{
			m_tutorial.SetActive(show);
			m_buttons.SetActive(!show);
			m_gameServices.transform.parent.gameObject.SetActive(!show);
		}
	}

	private void ShowAttractGlow()
	{
		if (m_prizeGlow != null)
		{
			m_prizeGlow.gameObject.SetActive(value: true);
		}
	}

	private void HideAttractGlow()
	{
		if (m_prizeGlow != null)
		{
			m_prizeGlow.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Swaps the main logo for the prize-wheel logo and shows or hides the prize-wheel arrows.
	/// Leaving the mode fades the arrows; entering it stops the head-start effect.
	/// </summary>
	internal void SetPrizeWheelMode(bool prizeWheel)
	{
		m_logoMain.gameObject.SetActive(!prizeWheel);
		m_logoPrizeWheel.gameObject.SetActive(prizeWheel);
		if (!prizeWheel)
		{
			m_prizeWheelArrows.FadeOut();
		}
		else
		{
			Game.Level.HeadStartLevelEffect.StopEffect();
		}
		if (prizeWheel)
		{
			PrizeWheelArrows.Show();
		}
		else
		{
			PrizeWheelArrows.Hide();
		}
	}

	/// <summary>
	/// Forces the head-start layout with the logo shown and the characters holder lowered to y -98.
	/// </summary>
	internal void SetHeadStartMode()
	{
		m_logoPrizeWheel.gameObject.SetActive(value: false);
		PrizeWheelArrows.Hide();
		m_logoSuperSling.gameObject.SetActive(value: true);
		m_charactersHolder.anchoredPosition = new Vector2(250f, -98f);
	}

	/// <summary>
	/// Asks when notifications are not accepted and the lucky-session count is 2 or a multiple of
	/// 5, for example 5, 10 or 15.
	/// </summary>
	private bool NeedsNotificationsRequest()
	{
		if (Game.Save.GetNotificationState() != GameSave.NotificationState.ACCEPTED && (Game.Stats.GetStatPersistent("luckySessions") == 2f || Game.Stats.GetStatPersistent("luckySessions") % 5f == 0f))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// This dialog persists across state changes, unlike the other prompts here.
	/// </summary>
	private void ShowNotificationsRequest()
	{
		TeltaVanAnalytics.PushNotificationPermissionRequested();
		Game.UI.Dialog.ShowDialog("GAME/NOTIFICATION_REQ_TITLE", "GAME/NOTIFICATION_REQ_MSG", OnNotificationRequestDialogContinue, "GAME/YES", "GAME/NO", null, UIDialog.LocaliseFlags.BUTTONS, persistOnStateChange: true);
	}

	private void OnNotificationRequestDialogContinue(UIDialog.ButtonPressed button)
	{
		SetNotificationPrefs(button);
	}

	/// <summary>
	/// BUTTON_0 is "yes" and registers push with the OS; any other button records the declined
	/// state.
	/// </summary>
	private static void SetNotificationPrefs(UIDialog.ButtonPressed button)
	{
		if (button == UIDialog.ButtonPressed.BUTTON_0)
		{
			Game.Save.SetNotificationState(GameSave.NotificationState.ACCEPTED);
			Game.PushManager.RegisterPushWithOS();
			TeltaVanAnalytics.PushNotificationPermissionGranted();
		}
		else
		{
			Game.Save.SetNotificationState(GameSave.NotificationState.DECLINED_NEVER_REQUESTED);
			TeltaVanAnalytics.PushNotificationPermissionDenied();
		}
	}

	public void OnChangeHeadStart()
	{
		// The slider value is truncated to an int: 1 enables head start and starts the level
		// effect, 0 disables it.
		int toggle = (int)m_headStartToggle.value;
		Sound.Play("uiButtonDown");
		Game.Inventory.SetHeadStartEnabled(toggle > 0);
		if (toggle == 1)
		{
			Game.Level.HeadStartLevelEffect.StartEffect();
		}
		else
		{
			Game.Level.HeadStartLevelEffect.StopEffect();
		}
	}

	internal void OnPurchasedBundle()
	{
		SetCountUpCoins();
		UpdateBonuses();
	}

	private void UpdateCountersAfterPremiumPurchase()
	{
	}

	/// <summary>
	/// Works only with a live player. The start node, if any, fades out after the hat changes.
	/// </summary>
	public void OnClickedHatCycle()
	{
		if (Game.Player.NotNullOrDespawned())
		{
			Game.Player.EquipNextHat();
			Sound.Play("whooshShort");
			if (Game.Level.GetStartNode() != null)
			{
				Game.Level.GetStartNode().FadeOut();
			}
		}
	}

	/// <summary>
	/// Skips the refresh while the screen object is inactive.
	/// </summary>
	internal void UpdateCharacterName()
	{
		if (base.gameObject.activeSelf)
		{
			SetCharacterName();
		}
	}

	/// <summary>
	/// SwitchToChallenge is passed as the screen-switch callback, so the state changes to
	/// "CHALLENGE" as part of the switch.
	/// </summary>
	public void OnChallengeMode()
	{
		Game.UI.SwitchScreen(this, Game.UI.ChallengeTitle, SwitchToChallenge);
	}

	public void SwitchToChallenge()
	{
		Game.State.SwitchState("CHALLENGE");
	}
}

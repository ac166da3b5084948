/*
 * Central UI controller that holds references to every menu screen, canvas and effect object and
 * hands them out through read-only properties. Init must run first: it wires canvases to the game
 * camera, shows the title, creates the prize and results render instances and allocates the
 * screenshot render texture. Each frame, Update shows the store/server waiting overlay, ticks
 * dialogs, hides or re-shows title screens by camera height and handles Escape. LateUpdate then
 * recomputes the blocking flag that input checks read. Screen changes go through SwitchScreen,
 * which stores a pending from/to/changeover triple that ScreenChangeover applies either
 * immediately or under the fader.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class UI : MonoBehaviour
{
    /// <summary>
    /// Used as both width and height of the square screenshot render texture created in Init.
    /// </summary>
    public const int SCREENSHOT_RESOLUTION = 512;

    public enum ShareLocation { PACHINKO, CHAR_SELECT, RESULTS, RESULTS_REPLAY, CUSTOMIZE }

    [SerializeField] private Texture2D m_defaultPlayerPic;
    [SerializeField] private Canvas m_backgroundCanvas;
    [SerializeField] private Canvas m_screenSpaceCanvas;
    [SerializeField] private Canvas m_screenSpaceTopCanvas;
    [SerializeField] private UITitle m_title;
    [SerializeField] private UIInGame m_inGame;
    [SerializeField] private UIChallenge m_challengeTitle;
    [SerializeField] private UIInGameChallenge m_inGameChallenge;
    [SerializeField] private UIChallengeResults m_challengeResults;
    [SerializeField] private UIPause m_pause;
    [SerializeField] private UIResults m_results;
    [SerializeField] private UIPachinko m_pachinko;
    [SerializeField] private UIOptions m_options;
    [SerializeField] private UIReminders m_reminders;
    [SerializeField] private UICredits m_credits;
    [SerializeField] private UILanguageSelect m_languageSelect;
    [SerializeField] private RawImage m_levelBlur;
    [SerializeField] private UIPurchases m_purchases;
    [SerializeField] private UICustomBundle m_customBundle;
    [SerializeField] private UIRedeem m_redeemScreen;
    [SerializeField] private UIDialog m_dialog;
    [SerializeField] private UIScoreboard m_scoreboard;
    [SerializeField] private UICustomize m_customize;
    [SerializeField] private UIEarthLegal m_earthLegal;
    [SerializeField] private UIPhotoDialog m_photoDialog;

    [SerializeField] private RectTransform m_fader;

    [SerializeField] private CoinTallyProps m_coinTallyTiming;
    [SerializeField] private CoinTallyProps m_coinSpendTiming;
    [SerializeField] private CoinTallyProps m_coinPurchaseTiming;
    [SerializeField] private UIScroller m_characterSelect;

    [SerializeField] private SingleKongRender m_prizeRenderPrefab;
    /// <summary>
    /// Created from the prefab in Init, so the SingleKongRender property returns null until Init
    /// has run.
    /// </summary>
    private SingleKongRender m_prizeRender;

    /// <summary>
    /// If any object in this list is active in the hierarchy, LateUpdate sets m_isBlocking for the
    /// following frame.
    /// </summary>
    [SerializeField] private List<GameObject> m_gameBlockingUI;
    [SerializeField] private GameObject m_waitingForServer;
    [SerializeField] private Text m_waitingForServerText;
    [SerializeField] private Sprite m_defaultEventIcon;
    [SerializeField] private GameObject m_blocker;
    [SerializeField] private ResultsRender m_resultsRenderPrefab;
    private ResultsRender m_resultsRender;
    [SerializeField] private UICollectable m_uiCollectablePrefab;
    [SerializeField] private AnimationCurvePrefab m_bounceUp;
    [SerializeField] private AnimationCurvePrefab m_bounceDown;

    private bool m_isBlocking = false;
    /// <summary>
    /// Allocated in Init and released in OnApplicationQuit; it is not serialized, so it exists only
    /// at runtime.
    /// </summary>
    [System.NonSerialized] private RenderTexture m_screenieTex = null;
    [SerializeField] private Sprite m_customBacking;
    /// <summary>
    /// Backs InMenus; ShowPurchases sets it, and while it is true the normal-mode title hiding in
    /// HideTitleScreensIfPlaying is skipped.
    /// </summary>
    private bool m_inOptions = false;

    private const string SOUND_UI_FADER = "uiMenuFader";
    /// <summary>
    /// Pending transition set by SwitchScreen and consumed and cleared by ScreenChangeover. Only
    /// one transition can be pending: a second call inside the delay overwrites these fields, so
    /// the first delayed changeover applies the newer screens and the later one finds them cleared.
    /// </summary>
    private Action m_screenChangeOverFunction;
    private UIScreen m_fromScreen;
    private UIScreen m_toScreen;

    /// <summary>
    /// Camera height above which title screens hide; they re-show only below 25 (threshold minus
    /// 5), so a camera at y = 27 changes nothing and the title does not flicker at the boundary.
    /// </summary>
    private float m_titleHideThreshold = 30.0f;
    /// <summary>
    /// Seconds until the fader reaches its peak, which is when ScreenChangeover runs.
    /// </summary>
    private float m_screenTransitionDelay = 0.2f;

    private List<UIButton> m_backButtonStack = new List<UIButton>();

    private ShareLocation m_location = ShareLocation.CHAR_SELECT;

    public Texture2D DefaultPlayerPic { get { return m_defaultPlayerPic; } }

    public UITitle Title { get { return m_title; } }
    public UIInGame InGame { get { return m_inGame; } }
    public UIChallenge ChallengeTitle { get { return m_challengeTitle; } }
    public UIInGameChallenge InGameChallenge { get { return m_inGameChallenge; } }
    public UIChallengeResults ChallengeResults { get { return m_challengeResults; } }
    public UIOptions Options { get { return m_options; } }
    public UIReminders Reminders { get { return m_reminders; } }
    public UICredits Credits { get { return m_credits; } }
    public UILanguageSelect LanguageSelect { get { return m_languageSelect; } }
    public RawImage LevelBlur { get { return m_levelBlur; } }
    public UIPurchases Purchases { get { return m_purchases; } }
    public UICustomBundle CustomBundle { get { return m_customBundle; } }
    public UIRedeem RedeemScreen { get { return m_redeemScreen; } }
    public UIScoreboard Scoreboard { get { return m_scoreboard; } }
    public UICustomize Customize { get { return m_customize; } }
    public UIEarthLegal EarthLegal { get { return m_earthLegal; } }
    public UIDialog Dialog { get { return m_dialog; } }
    public UIPhotoDialog PhotoDialog { get { return m_photoDialog; } }
    public RectTransform Fader {  get { return m_fader; } }
    public CoinTallyProps CoinPurchaseTiming {  get { return m_coinPurchaseTiming; } }
    public Sprite DefaultEventIcon {  get { return m_defaultEventIcon; } }
    public SingleKongRender SingleKongRender {  get { return m_prizeRender; } }
    public UICollectable UiCollectablePrefab { get { return m_uiCollectablePrefab; } }
    
    public ResultsRender ResultsRender {  get { return m_resultsRender; } }
    public UIScroller CharacterSelect { get { return m_characterSelect; } }
    public CoinTallyProps CoinSpendProps { get { return m_coinSpendTiming; } }
    public UIPachinko Pachinko { get { return m_pachinko; } }
    public CoinTallyProps CoinTallyProps { get { return m_coinTallyTiming; } }
    /// <summary>
    /// Returns the same fader object as Fader, so flashes and screen fades share one overlay.
    /// </summary>
    public RectTransform WhiteFlash {
        get { return m_fader; }
    }

    public AnimationCurvePrefab BounceUp { get { return m_bounceUp; } }
    public AnimationCurvePrefab BounceDown { get { return m_bounceDown; } }

    public RenderTexture ScreenieRenderTex { get { return m_screenieTex; } }

    public Sprite GetCustomBacking() { return m_customBacking; }

    public bool IsBlockingPlayerInput 
    { 
        // block if we're really in the title for a single frame after starting the game, either from settled or from unlocking
        get 
        { 
            // m_isBlocking is recomputed in LateUpdate, so during Update it reflects which
            // blocking UI was active at the end of the previous frame.
            return m_isBlocking ||
                   !Game.State.CurrentState.Settled;
        } 
    }

    public bool IsDialogBlocking { get { return m_isBlocking; } }

    public List<UIButton> BackButtonStack
    {
        get { return m_backButtonStack; }
        set { m_backButtonStack = value; }
    }

    /// <summary>
    /// Dialogs are initialised before anything that might show one, and the title is shown before
    /// its buttons and tutorial state are set.
    /// </summary>
    public void Init()
    {
        m_dialog.Init();

        m_title.Init();
        m_backgroundCanvas.worldCamera = Game.Camera.Camera;

        m_title.Show();
        m_title.OnHeadingToTitle();
        // The tutorial prompt is shown only while the "mainTutorial" event is not yet registered
        // in the save.
        if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered("mainTutorial"))
        {
            m_title.ShowTutorial(false);
        }
        else
        {
            m_title.ShowTutorial(true);
        }

        m_scoreboard.Init(Game.Scoreboard);

        m_inGame.Init();
        m_challengeTitle.Init();

        m_isBlocking = false;

        // The render helpers are separate instances created from prefabs and start hidden until a
        // screen asks for them.
        m_prizeRender = Instantiate(m_prizeRenderPrefab);
        m_prizeRender.Hide(false);

        m_resultsRender = Instantiate(m_resultsRenderPrefab);
        m_resultsRender.Hide();


        // If the player has an extreme aspect ratio
        // we don't want to fill the entire screen with UI stuff
        // because it will obscure the play area and likely take up too much space
        // so we set the width/height match to 0 (match width); the player should get more scene
        // and the UI should fit into the sides better
        if (Game.Camera.IsSkinnyRatio())
        {
            // This overload skips components on inactive children, so only scalers active at Init
            // time get the match-width setting.
            CanvasScaler[] canvasScalers = this.GetComponentsInChildren<CanvasScaler>();
            foreach(CanvasScaler canvasScaler in canvasScalers)
            {
                canvasScaler.matchWidthOrHeight = 0;
            }
        }
        m_screenSpaceCanvas.worldCamera = Game.Camera.Camera;
        m_screenSpaceTopCanvas.worldCamera = Game.Camera.Camera;

        // 512×512 colour target with a 16-bit depth buffer.
        m_screenieTex = new RenderTexture(SCREENSHOT_RESOLUTION, SCREENSHOT_RESOLUTION, 16, RenderTextureFormat.ARGB32);

        Title.DisableButtons(false);

        // The blurred level backdrop comes from the currently equipped theme's loaded resources.
        m_levelBlur.texture = Game.Inventory.CurrentTheme.GetLoadedResources().m_backgroundBlur;

        m_waitingForServer.SetActive(false);
    }

    internal void DoInitialFade()
    {
        ShowFader();

        // The fader starts fully opaque, then fades to 0 over one second after a 0.1 s delay and
        // is deactivated by HideFader when the tween ends; setRecursive(false) limits the tween to
        // the fader object itself.
        m_fader.GetComponent<CanvasGroup>().alpha = 1;
        LeanTween.alpha(m_fader, 0, 1).setDelay(0.1f).setEase(LeanTweenType.easeInOutQuart).setOnComplete(HideFader).setRecursive(false);
    }

    private void Update()
    {
        // The store message takes priority over the generic backend wait message, and the overlay
        // is hidden only when neither applies.
        if (Game.StoreManager.IsWaitingForStore)
        {
            m_waitingForServer.SetActive(true);
            m_waitingForServerText.text = StringTable.Localise("GAME/CONNECTING_TO_STORE");
        }
        else if(Game.Backend.ShouldShowUIBlocker())
        {
            m_waitingForServer.SetActive(true);
            m_waitingForServerText.text = StringTable.Localise("GAME/PLEASE_WAIT");
        }
        else
        {
            m_waitingForServer.SetActive(false);
        }

        m_dialog.UpdateDialogs();

        HideTitleScreensIfPlaying();

        // Escape also receives the Android back button. The quit confirmation appears only in
        // normal or prize-wheel mode, on a settled and ready title, with no dialog, purchases,
        // redeem or game-services screen open.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Game.State.NormalMode || Game.State.PrizeWheelMode)
            {
                if (Game.State.CurrentState.SettleConditionMet() && Title.IsShowing() &&
                   Game.State.IsReady && !Dialog.IsShowingDialog() && !Purchases.IsShowing() && !RedeemScreen.IsShowing() && !Title.GameServicesScreen.IsShowing())
                {
                    Dialog.ShowDialogYesNo("GAME/QUIT", "GAME/QUIT_CONFIRM", OnClickedQuit, UIDialog.LocaliseFlags.ALL, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyCurious));
                }
            }
        }
    }

    /// <summary>
    /// Uses the band between threshold and threshold minus 5 for each mode. In daily-challenge
    /// mode, re-showing the title also reactivates the level base, while the normal-mode branch
    /// re-shows only the title.
    /// </summary>
    private void HideTitleScreensIfPlaying()
    {
        if (Game.State.NormalMode && !InMenus)
        {
            if (Game.Camera.transform.position.y > m_titleHideThreshold)
            {
                if (m_title.gameObject.activeSelf)
                {
                    m_title.Hide();
                    Game.Level.SetBaseActive(false);
                    Game.Level.PrizeRack.Hide();
                }
            }
            else if (Game.Camera.transform.position.y < m_titleHideThreshold - 5)
            {
                if (!m_title.gameObject.activeSelf)
                {
                    m_title.Show();
                }
            }
        }
        else if (Game.State.DailyChallengeMode)
        {
            if (Game.Camera.transform.position.y > m_titleHideThreshold)
            {
                if (m_challengeTitle.gameObject.activeSelf)
                {
                    m_challengeTitle.Hide();
                    Game.Level.SetBaseActive(false);
                }
            }
            else if (Game.Camera.transform.position.y < m_titleHideThreshold - 5)
            {
                if (!m_challengeTitle.gameObject.activeSelf)
                {
                    m_challengeTitle.Show();
                    Game.Level.SetBaseActive(true);
                }
            }
        }

    }

    private void OnClickedQuit(UIDialog.ButtonPressed button)
    {
        // Only BUTTON_0 quits; any other button does nothing here.
        if (button == UIDialog.ButtonPressed.BUTTON_0)
        {
            UnityEngine.Debug.Log("Back Button Quit");
            Game.Instance.Quit();
        }
    }

    private void LateUpdate()
    {
        // Cleared first so that a blocking object deactivated this frame stops blocking. The scan
        // stops at the first active entry.
        m_isBlocking = false;

        for (int i = 0; i < m_gameBlockingUI.Count; ++i)
        {
            if (m_gameBlockingUI[i].activeInHierarchy)
            {
                m_isBlocking = true;
                break;
            }
        }
    }

    public void ToTitle()
    {
        // Switches the game state before the title prepares itself, and fades out the
        // character-select arrows only if they are currently active.
        Game.State.ToTitle();
        m_title.OnHeadingToTitle();
        if (Title.CharacterSelectArrows.gameObject.activeSelf)
        {
            Title.CharacterSelectArrows.FadeOut();
        }
    }

    public void ResultsRetry()
    {
        m_results.TransitionOut();
        // This is checked before ToTitle runs; the camera offset is applied 0.4 s later only if
        // the title was already active at this point.
        if (Game.UI.Title.isActiveAndEnabled)
        {
            LeanTween.delayedCall(0.4f, SetCameraForTitle);
        }
        ToTitle();
        Title.DisableButtons(false);
        Game.Level.OnReturnToBase();

    }

    private void SetCameraForTitle()
    {
        Game.Camera.SetupPassageOffset(GameCamera.OffsetType.RIGHT, false);
    }

    public void ResultsRevive()
    {
        m_results.TransitionOut();
    }

    public void ShowResults()
    {
        m_inGame.Hide();
        m_results.Show();
    }

    public void ShowPachinkoResults()
    {
        m_pachinko.ShowResults();
    }

    public void ShowInGame()
    {
        m_inGame.InitSession();
        m_inGame.Show();
    }

    public void EnableTitleButtons()
    {
        if (m_title.IsShowing())
        {
            m_title.EnableButtons();
        }
    }

    public void DisableTitleButtons()
    {
        if (m_title.IsShowing())
        {
            m_title.DisableButtons();
        }
    }

    public bool InMenus { get { return m_inOptions; } set { m_inOptions = value; } }

    public void ToCharacterSelect()
    {
        // Does nothing unless a player exists and is attached. Otherwise it detaches the player,
        // locks the title buttons and enters the CHAR_SELECT state with the scroller and arrows
        // shown.
        if (Game.Player != null && Game.Player.IsAttached )
        {
            Game.Player.ForceDetach(false);
            m_title.DisableButtons();
            Game.State.SwitchState("CHAR_SELECT");
            m_characterSelect.Show();
            Title.CharacterSelectArrows.Show();
            // Two-second cycle that includes an all-unlit step between sweeps.
            Title.CharacterSelectArrows.StartFlashing(2, true);

            Title.NameGroup.SetActive(false);
        }
    }

    public void CharactersBack()
    {
    }

	public void ToPachinkoChangeover()
    {
        m_inGame.Hide();
	    Game.State.SwitchState("PACHINKO");
        m_scoreboard.Hide();
    }

    public void PachinkoBack()
    {
        // Fades out, hides the Pachinko screen, returns to the title state, starts the ambient
        // music and then shows the title.
        SwitchScreen(m_pachinko, m_title, PachinkoBackChangeover);
    }

    private void PachinkoBackChangeover()
    {
        ToTitle();
        Game.MusicManager.PlayMusic("songAmbient");
    }

    public void ShowPlayer()
    {
        Game.Player.Show();
    }

    public void HidePlayer()
    {
        Game.Player.Hide();
    }

    private void ShowFader()
    {
        m_fader.gameObject.SetActive(true);
    }

    private void HideFader()
    {
        m_fader.gameObject.SetActive(false);
    }

    // Purchases
    public void OnClickCoinBuy()
    {
        ShowPurchases(true);
    }

    public void ShowPurchasesFromTitleScreen(bool promptIfNotReady)
    {
        ShowPurchases(promptIfNotReady, m_title);
    }

    public void ShowPurchasesFromPachinkoScreen(bool promptIfNotReady)
    {
        Game.UI.PhotoDialog.Hide(false);
        ShowPurchases(promptIfNotReady, m_pachinko);
    }

    public void ShowPurchasesFromChallengeScreen(bool promptIfNotReady)
    {
        // The return flag is set even when the store was unavailable and the purchases screen did
        // not open.
        ShowPurchases(promptIfNotReady);
        m_purchases.m_returnToChallengeScreen = true;
    }

    public void ShowPurchases(bool promptIfNotReady, UIScreen returnTargetScreen = null)
    {
        // Requires both a ready store and some network reachability; otherwise a failure dialog
        // appears only when promptIfNotReady is set.
        if (Game.StoreManager.IsReady() && Application.internetReachability != NetworkReachability.NotReachable)
        {
            // With no return target, the transition hides nothing and only shows the purchases
            // screen.
            if(returnTargetScreen.IsNull())
            {
                SwitchScreen(null, m_purchases);
            }
            else
            {
                SwitchScreen(returnTargetScreen, m_purchases);
                // Stored so the purchases screen knows which screen to go back to.
                m_purchases.m_returnTargetScreen = returnTargetScreen;

            }

            InMenus = true;
        }
        // This error message isn't very helpful, so only show it if we're in the middle of doing something
        else if ( promptIfNotReady )
        {
            Game.UI.Dialog.ShowDialogOk("GAME/BUY_FAIL_TITLE", "GAME/BUY_FAIL_MSG", null, 
                                        localise: UIDialog.LocaliseFlags.ALL,
                                        dialogSprite: UIResourceTextures.GetKongSprite( UIResourceTextures.KongSprites.stickerGorillaSkeptical));
        }
    }

    public void RecordIAPPurchaseEntry(string entryPoint)
    {
        TeltaVanAnalytics.TrackIAPEntryPoint(entryPoint);
    }

    // Sound stuff
    public void PlayWhooshSound() { Sound.Play("menuWhoosh"); }
    public void PlayWhooshOutSound() { Sound.Play("menuWhooshOut"); }
    public void PlayBounceSound() { Sound.Play("menuBounce"); }


    // Effects
    public void DoPhotoFlash()
    {
        ShowFader();
        // Same fader, but a 0.1 s fade from full white; DoReviveFlash below uses 0.4 s.
        LeanTween.alpha(m_fader, 0.0f, 0.1f).setFrom(1.0f).setOnComplete(HideFader).setRecursive(false);
    }

    public void DoReviveFlash()
    {
        ShowFader();
        LeanTween.alpha(m_fader, 0.0f, 0.4f).setFrom(1.0f).setOnComplete(HideFader).setRecursive(false);
    }

    /// <summary>
    /// With quick set, the swap happens in this call with no fade or sound. Otherwise the fader
    /// tweens up and back as one ping-pong loop, and the swap runs after m_screenTransitionDelay,
    /// while the overlay covers the screen. Either screen may be null.
    /// </summary>
    public void SwitchScreen(UIScreen fromScreen, UIScreen toScreen, Action changeoverFunction = null, bool quick = false)
    {
        m_fromScreen = fromScreen;
        m_toScreen = toScreen;
        m_screenChangeOverFunction = changeoverFunction;
        if (quick)
        {
            ScreenChangeover();
        }
        else
        {
            ShowFader();
            LeanTween.alpha(m_fader, 1.3f, m_screenTransitionDelay).setFrom(0f).setLoopPingPong(1).setEase(LeanTweenType.easeInQuad).setOnComplete(HideFader).setRecursive(false);
            // Timed to the fader's peak so the hide/show happens while the fader covers the
            // screen.
            LeanTween.delayedCall(m_screenTransitionDelay, ScreenChangeover);
            Sound.Play(SOUND_UI_FADER);
        }
    }

    /// <summary>
    /// Order matters: the old screen is hidden before the changeover callback runs, and the new
    /// screen is shown after it, so the callback can change state in between.
    /// </summary>
    private void ScreenChangeover()
    {
        if (m_fromScreen != null)
        {
            m_fromScreen.Hide();
        }
        if (m_screenChangeOverFunction != null)
        {
            m_screenChangeOverFunction();
        }
        if (m_toScreen != null)
        {
            m_toScreen.Show();
        }
        m_fromScreen = null;
        m_toScreen = null;
        m_screenChangeOverFunction = null;
    }

    public void ShowPauseScreen()
    {
        Game.Instance.SetGamePaused(true);
    }

    public void HidePauseScreen()
    {
        Game.Instance.SetGamePaused(false);
    }

    public void SetPaused(bool paused)
    {
        if(paused)
        {
            m_pause.Show();
        }
        else
        {
            m_pause.Hide();
        }
    }

    public void OnApplicationQuit()
    {
        // Frees the texture's GPU memory only if it was actually created, then drops the
        // reference.
        if (m_screenieTex.NotNull() && m_screenieTex.IsCreated())
        {
            m_screenieTex.Release();
        }
        m_screenieTex = null;
    }

    /// <summary>
    /// Toggles the full-screen input blocker object directly.
    /// </summary>
    public void BlockInput(bool value)
    {
        m_blocker.SetActive(value);
    }

    internal void ShowChallengeResults(float height)
    {
        m_challengeResults.Show();
        // Places the results screen at world height `height`, with x and z reset to 0.
        m_challengeResults.transform.position = new Vector3(0, height, 0);
    }
}

using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Text;
using Mopsicus.InfiniteScroll;
using GameScore = Leaderboard.GameScore;
using BestScores = Leaderboard.BestScoresResponse;
using FirebaseUser = Firebase.Auth.FirebaseUser;
#if UNITY_IOS
using UnityEngine.Apple.ReplayKit;
#endif

public class UIChallenge : UIScreen
{
    [SerializeField]
    private CanvasGroup[] m_interactables;
    [SerializeField]
    private UILeaderboard m_leaderboard;
    [SerializeField]
    private ScrollRect m_leaderboardScroller;

    [SerializeField]
    private Image[] m_lives;
    [SerializeField]
    private RectTransform m_lifeHolder;
    [SerializeField]
    private Text m_livesText;
    [SerializeField]
    private Sprite m_heartFull;
    [SerializeField]
    private Sprite m_heartEmpty;
    [SerializeField]
    private UIButton m_retryCoinsButton;
    [SerializeField]
    private UIButton m_retryAdButton;
    [SerializeField]
    private GameObject m_livesPulse;
    [SerializeField]
    private UITallyText m_coins;
    [SerializeField]
    private AnimationCurve m_coinPulseAnimationCurve;

    [SerializeField]
    private Text m_timer;
    [SerializeField]
    private Text m_challengeName;
    [SerializeField]
    private Image m_starIndicator;
    [SerializeField]
    private CanvasGroup m_darkness;
    [SerializeField]
    private GameObject m_playerBlocker;
    [SerializeField]
    private RectTransform m_lowerDarkness;
    [SerializeField]
    private RectTransform m_noLivesDarkness;

    [SerializeField]
    private GameObject m_uiBlocker;

    [SerializeField]
    private GameObject m_videoIcon;
    [SerializeField]
    private GameObject m_videoLoadingIcon;

    [SerializeField]
    private Text m_coinMultiplierText;

    private static Vector2 m_lifeHolderBigPos = new Vector2(-243, 161);
    private static Vector3 m_bigLifeScale = new Vector3(1.1f, 1.1f, 1f);
    private static Vector3 m_originalLifeScale = new Vector3(0.8f, 0.8f, 1f);

    [SerializeField]
    GameObject m_backgroundObjects;
    [SerializeField]
    GameObject m_backButton;
    [SerializeField]
    GameObject m_coinsHolder;
    [SerializeField]
    GameObject m_livesHolder;


    const float ADVERTISING_TIMEOUT_TIME_ANDROID = 5f;
    const float ADVERTISING_TIMEOUT_TIME_iOS_LONG = 40f;
    const float ADVERTISING_TIMEOUT_TIME_iOS_SHORT = 10f;

    private float m_AdvertisingTimeOutTimer = 0f;
    private bool m_AdvertisingWasStarted = false;


    public UILeaderboard Leaderboard => m_leaderboard;
    public int NumLivesDisplayed => m_displayedNumLives;

    int m_displayedNumLives = 3;

    float m_secondsTimer = 1;
    System.Text.StringBuilder m_tempTimerText = new System.Text.StringBuilder(128);
    System.Text.StringBuilder m_tempTimer = new System.Text.StringBuilder(8);

    void Awake()
    {
        Game.LiveEvents.OnLiveEventUpdated += OnEventUpdated;
    }

    private bool IsSettled()
    {
        return Mathf.Abs(Game.Camera.Position.y - Game.Camera.StartPos) < 1f;
    }

    public override void Show()
    {
        m_secondsTimer = 0f;

        base.Show();
        m_timer.gameObject.SetActive(false);

        Game.Level.ShowPassage(true);

        m_videoIcon.SetActive(true);
        m_videoLoadingIcon.SetActive(false);

        if (Game.State.IsPlaying == false)
        {
            if(Game.DailyChallengeManager.NeedToAwardStar == false)
            {
                Game.Camera.SetupPassageOffset(GameCamera.OffsetType.LEFT, IsSettled());
            }

            if (!Game.DailyChallengeManager.IsModeEnabled())
            {
                TurnOnDarkness(true);
            }
            else if (!Game.DailyChallengeManager.HasSeenChallenge())
            {
                if (Game.DailyChallengeManager.IsModeReady())
                {
                    TurnOnDarkness(false);
                    EnableUIInput();
                }
                else
                {
                    TurnOnDarkness(true);
                }
            }
            else if (!Game.DailyChallengeManager.IsModeReady() || !Game.IsOnline())
            {
                TurnOnDarkness(true);
            }
            else
            {
                TurnOffDarkness();
            }

        }
    }

    public void ShowItemsAfterIAPScreen()
    {
        m_backgroundObjects.SetActive(true);
        m_backButton.SetActive(true);
        m_coinsHolder.SetActive(true);
        m_livesHolder.SetActive(true);
    }

    public void HideItemsForIAPScreen()
    {
        LeanTween.delayedCall(0.2f, DelayedHideItems);
    }

    private void DelayedHideItems()
    {
        m_backgroundObjects.SetActive(false);
        m_backButton.SetActive(false);
        m_coinsHolder.SetActive(false);
        m_livesHolder.SetActive(false);
    }

    public override void Hide()
    {
        base.Hide();

        Game.Level.ShowPassage(false);


        EnableUIInput();
    }

    void Update()
    {
        if (Game.DailyChallengeManager.IsModeEnabled() && Game.DailyChallengeManager.IsModeReady() && Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.SEEN_DAILY_TUTORIAL))
        {
            if (m_secondsTimer >= 1)
            {
                m_timer.gameObject.SetActive(true);
                m_challengeName.gameObject.SetActive(true);

                m_tempTimer.Clear();
                m_tempTimerText.Clear();
                m_tempTimer.FormatTimer(Game.DailyChallengeManager.GetTimeTillRollover(), ExtensionsStringBuilder.TimerComponent.SECONDS, ExtensionsStringBuilder.TimerComponent.HOURS);
                m_tempTimerText.AppendFormat(StringTable.Localise(TermDefines.CHALLENGE_END_TIME), m_tempTimer);

                m_timer.text = m_tempTimerText.ToString();
                m_secondsTimer = 0;
            }
        }
        else
        {
            m_timer.gameObject.SetActive(false);
        }

        m_secondsTimer += UnityEngine.Time.deltaTime;

        m_leaderboard.UpdateLeaderboard();
    }

    public void ShowChallengeName()
    {
        m_challengeName.gameObject.SetActive(true);
        m_challengeName.text = Game.DailyChallengeManager.CurrentChallengeName;
    }


    public void SetUpScreen()
    {
        m_coins.SetTargetValue(Game.Inventory.TotalCoins, Game.Inventory.TotalCoins);
        ShowChallengeName();
        m_starIndicator.gameObject.SetActive(Game.DailyChallengeManager.IsModeReady() && Game.DailyChallengeManager.IsCompleted() && Game.DailyChallengeManager.NeedToAwardStar == false);

        m_leaderboard.ResetLeaderboardScroller();
        m_leaderboard.SetUpScreen(true);

        int numLives = Game.DailyChallengeManager.NumberOfLives;

        if (m_displayedNumLives > 0 && m_displayedNumLives > numLives)
        {
            m_lifeHolder.anchoredPosition = m_lifeHolderBigPos;
            m_lifeHolder.localScale = new Vector3(2f, 2f, 1f);
            m_lives[numLives].transform.SetAsLastSibling();
        }
        else
        {
            m_lifeHolder.anchoredPosition = Vector3.zero;
            m_lifeHolder.localScale = Vector3.one;
        }
    }

    public void Init()
    {
        m_displayedNumLives = Game.DailyChallengeManager.NumberOfLives;

        m_leaderboard.Init();
        m_retryCoinsButton.Init();
        m_retryAdButton.Init();

        Game.AdManager.OnRewardedVideoComplete += OnAdComplete;

        m_timer.gameObject.SetActive(false);
    }

    public void OnEnable()
    {
        m_AdvertisingWasStarted = false;
        m_AdvertisingTimeOutTimer = 0f;

        SetupCoinMultiplierIcon();
    }

    private void OnEventUpdated(bool onStartUp)
    {
        SetupCoinMultiplierIcon();
    }

    public void SetupCoinMultiplierIcon()
    {
        if(Game.LiveEvents.IsEventLive())
        {
            float rate = 0f;
            if(Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.IAP_COIN_BONUS, out rate))
            {
                m_coinMultiplierText.gameObject.SetActive(true);

                m_coinMultiplierText.text = "x" + rate;
            }
            else
            {
                m_coinMultiplierText.gameObject.SetActive(false);
            }
        }
        else
        {
            m_coinMultiplierText.gameObject.SetActive(false);
        }
    }


    public void SetupLives()
    {
        int numLives = Game.DailyChallengeManager.NumberOfLives;

        if (m_displayedNumLives > 0 && m_displayedNumLives > numLives)
        {
            LeanTween.delayedCall(0.05f, InflateHeart);
        }
        else
        {
            for (int i = 0; i < m_lives.Length; ++i)
            {
                if (i < numLives)
                {
                    m_lives[i].sprite = m_heartFull;
                    m_lives[i].transform.SetAsLastSibling();
                }
                else
                {
                    m_lives[i].sprite = m_heartEmpty;
                    m_lives[i].transform.SetAsFirstSibling();
                }

                m_displayedNumLives = Game.DailyChallengeManager.NumberOfLives;
            }

            SetupRefillButtons();
        }
    }

    private void InflateHeart()
    {
        int numLives = Mathf.Clamp(Game.DailyChallengeManager.NumberOfLives, 0, 2);

        Sound.Play(SoundDefines.CHALLENGE_LIFE_INFLATE);

        if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.DAILY_CHALLENGE_FREE_REVIVE))
        {
            LeanTween.scale(m_lives[numLives].gameObject, m_bigLifeScale, 0.6f).setOnComplete(LiveEventFreeHearts).setEase(LeanTweenType.easeOutQuart);
        }
        else
        {
            LeanTween.scale(m_lives[numLives].gameObject, m_bigLifeScale, 0.6f).setOnComplete(PopHeart).setEase(LeanTweenType.easeOutQuart);
        }
    }

    private void PopHeart()
    {
        int numLives = Mathf.Clamp(Game.DailyChallengeManager.NumberOfLives, 0, 2);

        m_lives[numLives].sprite = m_heartEmpty;
        m_lives[numLives].gameObject.transform.localScale = m_originalLifeScale;
        m_lives[Mathf.Clamp(numLives - 1, 0, 10)].transform.SetAsLastSibling();

        Sound.Play(SoundDefines.CHALLENGE_LIFE_POP);
        Game.Entities.SpawnParticle(ParticleDefines.CHALLENGE_LIFE_POP, m_lives[numLives].transform.position);

        m_displayedNumLives = numLives;

        LeanTween.delayedCall(0.3f, MoveHeartsBack);
    }

    private void LiveEventFreeHearts()
    {
        int numLives = Mathf.Clamp(Game.DailyChallengeManager.NumberOfLives, 0, 2);

        m_lives[numLives].gameObject.transform.localScale = m_originalLifeScale;
        m_lives[Mathf.Clamp(numLives - 1, 0, 10)].transform.SetAsLastSibling();

        Sound.Play("revivePress");
        Game.Entities.SpawnParticle(ParticleDefines.CHALLENGE_LIFE_POP, m_lives[numLives].transform.position);

        m_displayedNumLives = numLives;

        LeanTween.delayedCall(0.3f, MoveHeartsBack);


        Game.DailyChallengeManager.ResetLives();
    }

    private void MoveHeartsBack()
    {
        float time = 0.6f;
        LeanTween.move(m_lifeHolder, Vector2.zero, time).setOnComplete(SetupRefillButtons).setEase(LeanTweenType.easeInOutCubic);
        LeanTween.scale(m_lifeHolder, Vector2.one, time).setEase(LeanTweenType.easeInOutCubic);

        Sound.Play("menuWhooshOut");

        LeanTween.delayedCall(time - 0.3f, Game.State.GetState<GameStateDailyChallenge>().RespawnPlayer);

        if(Game.DailyChallengeManager.NumberOfLives == 0)
        {
            LeanTween.delayedCall(time, PlayStarOffSound);
        }
    }

    private void PlayStarOffSound()
    {
        Sound.Play(SoundDefines.DAILY_STAR_OFF);
    }

    private void SetupRefillButtons()
    {
        if(Game.DailyChallengeManager.NumberOfLives > 0 || !Game.DailyChallengeManager.IsModeReady())
        {
            EnableRetryButtons(false);
            m_livesText.SetLocalisionTerm(TermDefines.CHALLENGE_LIVES);
            m_livesPulse.SetActive(false);
            m_noLivesDarkness.gameObject.SetActive(false);
        }
        else
        {
            EnableRetryButtons(true);
            m_livesText.SetLocalisionTerm(TermDefines.CHALLENGE_REFILL);
            m_livesPulse.SetActive(true);
            m_noLivesDarkness.gameObject.SetActive(true);
        }

        bool showAdButton = false;
        bool showCoinButton = false;
        if(Game.DailyChallengeManager.IsModeReady())
        {
            if (Game.DailyChallengeManager.NumberOfLives <= 0)
            {
                if(Game.Inventory.UnlockedCharacters.Count >= Game.Inventory.TotalCharactersNonRare)
                {
                    showCoinButton = true;
                }

                if (Game.AdManager.IsReadyToShowRewardedVideo("RewardedVideo_DailyChallenge"))
                {                 
                    showAdButton = true;
                    m_retryAdButton.EnableButton();
                }
                else
                {
                    showCoinButton = true;
                }
            }

            m_retryAdButton.transform.parent.gameObject.SetActive(showAdButton);
            m_retryCoinsButton.transform.parent.gameObject.SetActive(showCoinButton);
        }
        
    }

    private void EnableRetryButtons(bool value = true)
    {
        if (value)
        {
            m_retryCoinsButton.EnableButton();
            m_retryAdButton.EnableButton();
            m_videoLoadingIcon.SetActive(false);
            m_videoIcon.SetActive(true);
        }
        else
        {
            m_retryCoinsButton.DisableButton();
            m_retryAdButton.DisableButton();
        }
    }

    public void OnRetryCoins()
    {
        if (Game.Inventory.TotalCoins >= 25)
        {
            Game.Inventory.SpendCoins(25, null);
            m_coins.SetTargetValue(Game.Inventory.TotalCoins, Game.Inventory.TotalCoinsPrev);
            if (m_coins.NeedsToTally())
            {
                m_coins.StartTally(Game.UI.CoinSpendProps, Game.DailyChallengeManager.ResetLives);
            }
            EnableRetryButtons(false);
        }
        else
        {
            InsufficientFunds();
        }
    }

    private void InsufficientFunds()
    {
        TeltaVanAnalytics.TrackIAPEntryPoint("CHALLENGE_COIN_REVIVE");

        Sound.Play("uiGank");

        Game.UI.ShowPurchasesFromChallengeScreen(false);

        HideItemsForIAPScreen();
    }

    public void OnRetryAd()
    {
        if (Game.AdManager.IsReadyToShowRewardedVideo("RewardedVideo_DailyChallenge"))
        {
            m_videoIcon.SetActive(false);
            m_videoLoadingIcon.SetActive(true);
            EnableRetryButtons(false);

            m_AdvertisingWasStarted = true;

            Game.AdManager.ShowRewardedVideo("RewardedVideo_DailyChallenge");
        }
    }

    private void OnAdComplete(bool success)
    {
        if (gameObject.activeInHierarchy)
        {
            if (success)
            {
                Game.DailyChallengeManager.ResetLives();
                if (gameObject.activeInHierarchy)
                {
                    m_videoLoadingIcon.SetActive(false);
                    m_videoIcon.SetActive(true);
                }
            }
            else
            {
                SetupRefillButtons();
            }

            m_AdvertisingWasStarted = false;
        }
    }

    public void ResetLives()
    {
        m_displayedNumLives = Game.DailyChallengeManager.NumberOfLives;

        if (gameObject.activeInHierarchy)
        {
            SetupLives();
            Sound.Play(SoundDefines.DAILY_STAR_ON);
        }

    }

    public void OnBack()
    {
        Game.UI.SwitchScreen(this, Game.UI.Title, Game.UI.ToTitle);
    }

    internal void OnChallengeRollover()
    {
        if (gameObject.activeInHierarchy)
        {
            m_displayedNumLives = Game.DailyChallengeManager.NumberOfLives;
            SetUpScreen();
            SetupRefillButtons();
            Show();

            Game.Entities.SpawnParticle(ParticleDefines.ROLLOVER_FLASH, new Vector3(Game.Camera.Position.x, Game.Camera.Position.y, 1));
        }
    }

    public Vector3 GetStarIndicatorPosition()
    {
        return m_starIndicator.transform.position;
    }

    internal void CollectStar()
    {
        m_starIndicator.gameObject.SetActive(true);
        Game.Entities.SpawnParticle(ParticleDefines.DAILY_STAR_SMALL, m_starIndicator.transform.position);

        LeanTween.delayedCall(0.5f, Leaderboard.PlayerProfile.AwardStar);

        Game.Camera.ResetMinHeight();
        Game.Camera.SetTarget(Game.Level.GetStartNode().Transform);
    }

    public void ShowDarkness()
    {
        if (m_darkness.gameObject.activeSelf == false)
        {
            m_darkness.alpha = 0f;
        }

        m_darkness.gameObject.SetActive(true);
        LeanTween.alphaCanvas(m_darkness, 1f, 0.5f);
    }

    public void HideDarkness()
    {
        LeanTween.alphaCanvas(m_darkness, 0f, 0.5f).setOnComplete(TurnOffDarkness);
        Game.Camera.SetupPassageOffset(GameCamera.OffsetType.LEFT, false);
    }

    public void TurnOnDarkness(bool allowPlayerGrabbing = false)
    {
        if (allowPlayerGrabbing)
        {
            m_playerBlocker.SetActive(false);
            m_lowerDarkness.anchoredPosition = new Vector2(0f, -500f);
        }
        else
        {
            m_playerBlocker.SetActive(true);

            if (Game.Player != null && Game.Player.Touching)
            {
                EnableUIInput();
                Game.State.GetState<GameStateDailyChallenge>().RespawnPlayer();
            }

            m_lowerDarkness.anchoredPosition = new Vector2(0f, -274f);
        }

        m_darkness.alpha = 1f;
        m_darkness.gameObject.SetActive(true);
    }

    public void TurnOffDarkness()
    {
        m_darkness.gameObject.SetActive(false);
    }

    internal void TallyCoins()
    {
        m_coins.SetTargetValue(Game.Inventory.TotalCoins);
        if (m_coins.NeedsToTally())
        {
            m_coins.StartTally(Game.UI.CoinTallyProps);
        }
    }

    internal void ShowLockedInfo(bool allowPlayerGrabbing = true)
    {
        m_challengeName.text = StringTable.Localise("GAME/LOCKED");

        TurnOnDarkness(allowPlayerGrabbing);
    }

    internal void ShowTutorial()
    {
        m_challengeName.text = StringTable.Localise("GAME/CHALLENGE_HOW_TO_PLAY");
        m_timer.gameObject.SetActive(false);
        m_displayedNumLives = Game.DailyChallengeManager.NumberOfLives;

        TurnOnDarkness(false);
    }

    public void EnableUIInput()
    {
        SetInteractable(true);
    }

    public void DisableUIInput()
    {
        SetInteractable(false);
    }

    public void SetInteractable(bool value)
    {
        m_uiBlocker.SetActive(!value);
    }

    public bool IsInteractable()
    {
        bool value = true;

        if (m_uiBlocker.activeInHierarchy || m_darkness.gameObject.activeInHierarchy)
        {
            value = false;
        }

        return value;
    }

    internal void ShowError()
    {
        m_challengeName.gameObject.SetActive(true);
        m_challengeName.text = StringTable.Localise("GAME/BUY_FAIL_TITLE");
    }

    internal void ShowWait()
    {
        m_challengeName.gameObject.SetActive(true);
        m_challengeName.text = StringTable.Localise("GAME/PLEASE_WAIT");
    }
}

/*
 * Drives the options screen: each time it is enabled it reads the current music, sound effect,
 * replay, notification, Facebook and news state into its sliders and panels. Its public handlers,
 * called from the UI, write changes back to the game's managers and save. Sliders act as on/off
 * switches, with 1 for on and 0 for off. A flag held for the duration of OnEnable keeps the
 * notification handler from acting on values set during setup. Update re-reads the Facebook login
 * state about once a second, so the button follows logins and logouts.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using static NewsClient.NewsUpdate;

public class UIOptions : UIScreen {
  [SerializeField] private Slider m_musicToggle;
  [SerializeField] private Slider m_sfxToggle;
  [SerializeField] private Slider m_notificationsToggle;
  [SerializeField] private Slider m_replaysToggle;
  [SerializeField] private GameObject m_replaysToggleContainer;
  [SerializeField] private GameObject m_notificationsButtonContainer;
  [SerializeField] private GameObject m_facebookPanel;
  [SerializeField] private Text m_facebookButtonText;
  [SerializeField] private Localize m_facebookText;
  [SerializeField] private GameObject m_facebookTick;
  [SerializeField] private RawImage m_newsImage;
  [SerializeField] private Text m_newsText;
  [SerializeField] private GameObject m_newsButtonContainer;
  [SerializeField] private GameObject m_restorePurchasesButton;

  private float m_facebookCheckTimer;

  /// <summary>
  /// True only while OnEnable runs; OnChangeNotifications checks it so that setting the slider
  /// during setup is not taken as a user change.
  /// </summary>
  private bool m_enabling;

  public void OnEnable() {
    m_enabling = true;
    // Music Option
    bool isMusic = Game.MusicManager.MusicEnabled;
    bool isSfx = Sound.IsSFXEnabled();
    m_musicToggle.value = isMusic ? 1 : 0;
    m_sfxToggle.value = isSfx ? 1 : 0;
    // The replay row is optional in the layout; when present it is shown only if recording is
    // available.
    if (m_replaysToggleContainer != null) {
      if (Replays.IsRecordingAvailable()) {
        m_replaysToggleContainer.SetActive(true);
        var isEnabled = Replays.IsGameplayRecordingEnabled();
        m_replaysToggle.value = isEnabled ? 1 : 0;
      } else {
        m_replaysToggleContainer.SetActive(false);
      }
    }

    // Notification Option
    if (Game.Offers.SupportsNotifications()) {
      // A user who was never asked about notifications gets no toggle; any other saved state shows
      // it, switched on only for ACCEPTED.
      if (Game.Save.GetNotificationState() == GameSave.NotificationState.UNREQUESTED) {
        m_notificationsButtonContainer.gameObject.SetActive(false);
      } else {
        m_notificationsButtonContainer.gameObject.SetActive (true);
        bool isNotificationsEnabled = Game.Save.GetNotificationState() == GameSave.NotificationState.ACCEPTED;
        m_notificationsToggle.value = isNotificationsEnabled ? 1 : 0;
      }
    } else {
      m_notificationsButtonContainer.gameObject.SetActive(false);
    }

    SetFacebookButton();

    SetUpNews();

    m_enabling = false;
  }

  // Facebook stuff
  private void SetFacebookButton() {
    if (Game.Backend.IsLoggedInAndOnFacebook()) {
      m_facebookButtonText.text = StringTable.Localise("GAME/FACEBOOK_LOGOUT");
      m_facebookText.SetTerm("GAME/FACEBOOK_CONNECTED");
      m_facebookTick.SetActive(true);
    } else {
      m_facebookButtonText.text = StringTable.Localise("GAME/FACEBOOK_CONNECT");
      m_facebookText.SetTerm("GAME/FACEBOOK_INCENTIVE_OPTIONS");
      m_facebookTick.SetActive(false);
    }
  }

  private void Update() {
    // Counts down from 1 second and refreshes the Facebook texts once it drops below zero, so a
    // login or logout started from OnFacebookButton shows without reopening the screen. The timer
    // starts at 0, so the first refresh comes on the second frame.
    if (m_facebookCheckTimer < 0) {
      SetFacebookButton();
      m_facebookCheckTimer = 1;
    } else {
      m_facebookCheckTimer -= Time.deltaTime;
    }
  }

  private void SetUpNews() {
    LocalNews news = Game.Instance.News.GetNews();
    if (news.NotNull()) {
      m_newsText.text = news.txt;
      if (m_newsButtonContainer.NotNull()) {
        // The link button shows only when the news item has a URL, matching OnClickedNews, which
        // opens that URL or otherwise falls back to the Facebook page.
        m_newsButtonContainer.SetActive(news.url.NotNullOrEmpty());
      }
      if (Game.Instance.News.NewsImage != null) {
        m_newsImage.gameObject.SetActive(true);
        m_newsImage.texture = Game.Instance.News.NewsImage;
      } else {
        m_newsImage.gameObject.SetActive(false);
      }
      // Marks the news as seen once it has been displayed here.
      Game.Instance.News.Acknowledge();
    } else {
      // With no news, a generic message is shown and the button stays available, leading to the
      // Facebook page.
      m_newsText.text = StringTable.Localise(TermDefines.NEWS_GENERIC);
      m_newsButtonContainer.SetActive(true);
      m_newsImage.gameObject.SetActive(false);
    }
  }

  public void OnClickedNews() {
    LocalNews news = Game.Instance.News.GetNews();
    if (news.NotNull() && news.url.NotNullOrEmpty()) {
      NativeUtils.OpenUrl(news.url, news.url2);
    } else {
      string fbPageId = "YOUR_FACEBOOK_PAGE_ID";
      NativeUtils.FollowFacebook(fbPageId);
    }
  }

  public void OnClickedRestorePurchases() {
    Game.StoreManager.RestorePurchases();
  }

  public void LeaveFeedback() {
    Game.OpenFeedbackPage();
  }

  public void OnChangeMusic() {
    // Truncating to int means only a value of 1 enables music; for example, 0.5 becomes 0 and
    // switches it off.
    int val = (int)m_musicToggle.value;
    Game.MusicManager.MusicEnabled = val > 0;
    Sound.Play("uiButtonDown");
  }

  public void OnReminders() {
    Game.UI.SwitchScreen(this, Game.UI.Reminders);
  }

  public void OnChangeSFX() {
    int val = (int)m_sfxToggle.value;
    Sound.SetSFXEnabled((val > 0));
    Sound.Play("uiButtonDown");
  }
  
  public void OnChangeReplaysOption() {
    int val = (int) m_replaysToggle.value;
    Replays.SetReplaysEnabled(val > 0);
    Sound.Play("uiButtonDown");
  }
  

  public void OnBack() {
    Game.UI.SwitchScreen(this, Game.UI.Title, Game.UI.Title.ShowEntities);
  }

  public void OnChangeNotifications() {
    if (!m_enabling) {
      bool enabled = m_notificationsToggle.value > 0;
      GameSave.NotificationState currentState = Game.Save.GetNotificationState();
      // Turning on from any state but ACCEPTED: without OS permission, only the two declined
      // states register and switch to ACCEPTED; with permission already granted, it registers with
      // the OS again and leaves the saved state as it is.
      if (enabled && currentState != GameSave.NotificationState.ACCEPTED) {
        if (!Game.PushManager.NotificationPermissionsGranted()) {
          if (Game.Save.GetNotificationState() == GameSave.NotificationState.DECLINED_NEVER_REQUESTED) {
            Game.PushManager.RegisterPushWithOS();
            Game.Save.SetNotificationState(GameSave.NotificationState.ACCEPTED);
          } else if (Game.Save.GetNotificationState() == GameSave.NotificationState.DECLINED_REQUESTED) {
            Game.Save.SetNotificationState(GameSave.NotificationState.ACCEPTED);
            Game.PushManager.RegisterPushWithOS();
          }
        } else {
          Game.PushManager.RegisterPushWithOS();
        }
        Sound.Play("uiButtonDown");
      } else if (!enabled && currentState == GameSave.NotificationState.ACCEPTED) {
        // Turning off only acts from ACCEPTED, saving DECLINED_REQUESTED so a later switch back on
        // takes the declined-requested branch above.
        Game.Save.SetNotificationState(GameSave.NotificationState.DECLINED_REQUESTED);
        Sound.Play("uiButtonDown");
        Game.PushManager.UnregisterForPush();
      }
    }
  }

  public void OnClickPrivacy() {
    NativeUtils.OpenUrl("http://studio.example/legal/privacy.html");
  }

  public void OnClickSupport() {
    NativeUtils.OpenSupportLink();
  }

  public void OnClickCredits() {
    Game.UI.SwitchScreen(this, Game.UI.Credits);
  }

  public void OnClickLanguageSelect() {
    Game.UI.SwitchScreen(this, Game.UI.LanguageSelect);
  }

  public void OnFacebookButton() {
    // Acts as a toggle on the current login state; the button label is refreshed by Update rather
    // than here.
    if (Game.Backend.IsLoggedInAndOnFacebook()) {
      Game.Backend.LogoutFromFacebook();
    } else {
      Game.Backend.LoginWithFacebook();
    }
  }

  public void OnRestoreAccountsButton() {
    Game.Backend.TriggerManualRestore();
  }
}

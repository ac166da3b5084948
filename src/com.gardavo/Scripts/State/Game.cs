/*
 * Acts as the singleton root of the game. Awake stores the instance and starts a coroutine that
 * builds each subsystem in a fixed order behind a splash screen, yielding a frame between stages
 * and raising the progress bar. The static accessors read through s_instance, so using them before
 * Awake throws. Update, LateUpdate and the focus handlers do nothing until m_isInited is set at
 * the very end of the load; after that they drive per-frame updates and save or pause on leaving
 * and returning. The class also holds the easter-egg codes, character selection and swapping,
 * quiet-time rules for vocalising, and pause handling.
 */
using DarkTonic.MasterAudio;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Game : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake. Every static property below dereferences it, either directly or through
	/// Instance, so any access before Awake throws a NullReferenceException.
	/// </summary>
	protected static Game s_instance;

    [HeavyDutyInspector.Comment("Determines compatability with Daily Challenges")]
    [SerializeField]
    private int m_dailyChallengeVersion;
	public int DailyChallengeVersion { get { return m_dailyChallengeVersion; } }

	[SerializeField] private EntityManager m_entitiesPrefab;
	private EntityManager m_entities;

	private UI m_ui;

	[SerializeField] GameCamera m_cameraPrefab;
	private GameCamera m_camera;

	private CharacterBase m_player;

	[SerializeField] private Level m_levelPrefab;
	private Level m_level;

	[SerializeField] SlowMoControl m_slowMo;

	[SerializeField]
	private GameStateMachine m_gameState;

	[SerializeField]
	private CustomCharacterManager m_customCharacters;

	[SerializeField]
	private GameObject m_amazonGameCirclePrefab;

	[SerializeField]
	private GameObject m_cafeBazaarCoreEventsPrefab;
	[SerializeField]
	private GameObject m_cafeBazaarStoreEventsPrefab;

    [SerializeField]
    private GameObject m_gameAnalyticsPrefab;
    [SerializeField]
	private Inventory m_inventory;
	public static CustomCharacterManager CustomCharacters { get { return s_instance.m_customCharacters; } }
	public static DailyChallengeManager DailyChallengeManager { get { return s_instance.m_dailyChallenge; } }
	public static BackendManager Backend { get { return s_instance.m_backend; } }
	public static GameObject GameAnalyticsPrefab { get { return s_instance.m_gameAnalyticsPrefab; } }

	[SerializeField]
	private OfferManager m_offers;
	[SerializeField]
	private OfferManager m_offersSubscription;
	private LiveOps m_liveOps = new LiveOps();
	public static LiveOps LiveOps { get { return s_instance.m_liveOps; } }
	public static LiveEventManager LiveEvents { get { return s_instance.m_liveEvents; } }

	[SerializeField]
	private int m_version;

	private GameSave m_save = new GameSave();

	[SerializeField]
	private Material m_spriteMaterial;
	[SerializeField]
	private Material m_spriteMaterialChameleonPrefab;
	private Material m_spriteMaterialChameleon;

	[SerializeField]
	private StoreSettings m_storeSettings;

	[SerializeField]
	private RateMeSettings m_rateUsStrings;
	public RateMeSettings RateUsStrings { get { return m_rateUsStrings; } }

	[SerializeField]
	private NewsClient m_news;
	internal NewsClient News { get { return m_news; } }

	private DailyChallengeManager m_dailyChallenge = new DailyChallengeManager();

	private ProtoPush m_protoPush = new ProtoPush();

	private BackendManager m_backend = new BackendManager();

	[NonSerialized]
	private bool m_newVersion;
	public bool NewVersion {
		get { return m_newVersion; }
	}

	private bool m_quitting;
	public bool IsQuitting {
		get { return m_quitting; }
	}

	public bool CharactersAllowedToVocalise { 
		// True only when no dialog blocks, the customize recording panel is not open in custom
		// mode, and the last character touch was under 60 s ago. For example, a touch at t=100
		// allows vocalising up to t=159.99 but not at t=160.
		get { 
			return !UI.IsDialogBlocking
			       && (!State.CustomMode || !(UI.Customize.IsOnRecordingPanel()))
				   && (Time.timeSinceLevelLoad - m_timeOfLastTouch) < TIME_TILL_QUIET_TIME;
		}
	}

	private float m_timeOfLastTouch;
	private const float TIME_TILL_QUIET_TIME = 60f;
	/// <summary>
	/// Backdates the last touch by exactly TIME_TILL_QUIET_TIME, so the elapsed time equals 60 and
	/// the strict &lt; check above fails at once.
	/// </summary>
	public void HushCharacters() { m_timeOfLastTouch = Time.timeSinceLevelLoad - TIME_TILL_QUIET_TIME; }
	public void OnCharacterTouch() { m_timeOfLastTouch = Time.timeSinceLevelLoad; }

	private StoreManager m_storeManager;
	
	public string SKU { get { return "google"; } }

	[SerializeField]
	private EasterEggCode m_codeMatt;
	[SerializeField]
	private EasterEggCode m_codeDean;

	/// <summary>
	/// This is separate from m_timeOfLastTouch. Update refreshes it on any screen touch or held
	/// left mouse button, while m_timeOfLastTouch changes only through OnCharacterTouch or
	/// HushCharacters.
	/// </summary>
	private float m_lastTouchTime;
	public float GetTimeSinceLastTouch() { return Time.timeSinceLevelLoad - m_lastTouchTime; }
	/// <summary>
	/// Only templates "matt" and "dean" have codes; any other id returns false with advance false.
	/// advance reports whether cond matched the code's next step. Only a completed sequence with a
	/// player present resets the code, transforms the player into c's template, detaches c, plays
	/// the rollover sound and returns true.
	/// </summary>
	public bool TestCode(CharacterBase c, MapDirection.Id cond, out bool advance) {
		EasterEggCode eggCode = null;
		advance = false;

		if (c.Template.Id=="matt") { eggCode = m_codeMatt; }
		else if (c.Template.Id=="dean") { eggCode = m_codeDean; }

		if (eggCode.NotNull()) {
			advance = eggCode.Test(cond);
			if (advance && eggCode.IsComplete() && Player.NotNull()) {
				eggCode.Reset();
				Player.EasterEggTransform( c.Template );
				c.ForceDetach(true);
				Sound.Play("characterRollover");
				return true;
			}
		}
		return false;
	}
	
	public bool TestCodeComplete(string tpl) {
		if (tpl == "matt") { return m_codeMatt.IsComplete(); }
		if (tpl == "dean") { return m_codeDean.IsComplete(); }
		return false;
	}

	public static StoreManager StoreManager { get { return Instance.m_storeManager; } }

	public static Stats Stats { get { return Instance.m_stats; } }

	public Material SpriteMaterial { get { return m_spriteMaterial; } }
	public Material SpriteMaterialChameleon { get { return m_spriteMaterialChameleon; } }

	[SerializeField]
	private Material m_spriteMaterialSilouette;
	public Material SpriteMaterialSilouette { get { return m_spriteMaterialSilouette; } }

	[SerializeField]
	ProtoNetSettings m_protonetSettings;

	[SerializeField]
	private Scoreboard m_scoreboard;

	[SerializeField]
	private ProtostarAdManager m_adManager;

	[SerializeField]
	private MusicManager m_musicManagerPrefab;
	private MusicManager m_musicManager;
	
	private GameServices m_gameServices;
	public static MusicManager MusicManager { get { return Instance.m_musicManager; } }
	public static ProtostarAdManager AdManager { get { return Instance.m_adManager; } }
	public static Scoreboard Scoreboard { get { return Instance.m_scoreboard; } }
	public static GameServices GameServicesPlayfab { get { return Instance.m_gameServicesPlayfab; } }
	public static GameServices GameServices { get { return Instance.m_gameServices; } }
	public static GameServices GameServicesNative { get { return Instance.m_gameServicesNative; } }
	private GameServices m_gameServicesPlayfab;
	private GameServices m_gameServicesNative;
	[NonSerialized]
	private bool m_hasSubmittedTotalCharacters;

	private bool m_isInited;
	private const string SPLASH_SCREEN_PATH = "splashScreen";
	private const string UI_PATH = "ui";
	private const string PATH_MASTER_AUDIO = "MasterAudio";

	public void EnablePlayfabGameServices(bool enabled) {
		Debug.Log("EnablePlayfabGameServices "+enabled);
		// Switches only when the current service differs from the requested one, but the change
		// callback fires on every call, including ones that change nothing.
		if(enabled && m_gameServices == m_gameServicesNative) { //if its enabled change to playfab
			m_gameServices = m_gameServicesPlayfab;
		} else if(!enabled && m_gameServices != m_gameServicesNative) { //disabeled change to default
			m_gameServices = m_gameServicesNative;
		}

		OnPrimaryGameServicesChange();
	}

	/// <summary>
	/// Starts as an empty delegate so the call in EnablePlayfabGameServices works with no
	/// subscribers.
	/// </summary>
	public Action OnPrimaryGameServicesChange = delegate {};

	public int Version {
		get { return m_version; }
	}

	public SlowMoControl SlowMoEffect {
		get { return m_slowMo; }
	}

	public static Inventory Inventory {
		get { return Instance.m_inventory; }
	}

	public static OfferManager Offers {
		get { return Instance.m_offers; }
	}

	
	public static ProtoPush PushManager {
		get { return Instance.m_protoPush; }
	}

	[SerializeField] private RangeNormaliser m_soundFalloffMapping;

	public static CharacterBase Player {
		get { return Instance.m_player; }
	}

	private bool m_gamePaused;
	private DateTime m_timePaused;

	public static GameSave Save { 
		get { return Instance.m_save; }
	}

	public static Level Level {
		get { return Instance.m_level; }
	}

	public static GameCamera Camera {
		get { return Instance.m_camera; }
	}

	public static GameStateMachine State {
		get { return Instance.m_gameState; }
	}

	public static EntityManager Entities {
		get { return Instance.m_entities; }
	}

	public static UI UI {
		get { return Instance.m_ui; }
	}

	public static Game Instance {
		get { return s_instance; }
	}

	private void Awake() {
		s_instance = this;
		this.name = "game";
		
		InitGameSettings();

		Init();
	}
	
	void InitGameSettings() {
		Application.targetFrameRate = 60;
		Input.multiTouchEnabled = false;
	}

	public static bool HasGameInitialised {
		get { return s_instance.m_isInited; }
	}

	Stats m_stats = new Stats();

	private LiveEventManager m_liveEvents = new LiveEventManager();

	/// <summary>
	/// Each yield spreads the work over frames so the splash progress can redraw. Later stages read
	/// objects created by earlier ones, for example Level.PostInit after the level and UI exist, so
	/// moving steps can break start-up.
	/// </summary>
	IEnumerator SequenceLoad() {
		UISplashScreen splash = Instantiate<UISplashScreen>(Resources.Load<UISplashScreen>(SPLASH_SCREEN_PATH));
		splash.SetProgress(0);

		m_stats.Init( m_save.GetStringValue(GameSave.KeyString.STATS));

		yield return null;
		
		m_newVersion = false;
		m_save.Init();

		InitStringTable();
				
		// Once registered, the event stops OnFirstPlay running again on later launches with the
		// same save.
		if (!m_save.FirstTimeEvents.IsTutorialEventRegistered("firstStartup")) {
			OnFirstPlay();
			m_save.FirstTimeEvents.RegisterTutorialEvent("firstStartup");
		}

		string lastPlayed = m_save.GetStringValue(GameSave.KeyString.LAST_PLAYED_VERSION);
		// Any difference from the stored version marks a new version. The current version is
		// stored right away, the inventory pre-init hook runs now, and OnVersionUpdatePostInit
		// runs after the UI and level are built.
		if (lastPlayed != Application.version) {
			m_newVersion = true;
			m_save.SetStringValue(GameSave.KeyString.LAST_PLAYED_VERSION, Application.version);
			OnVersionUpdatePreInit();
		}

		splash.SetProgress(0.05f);
		yield return null;

		m_customCharacters.PreInit();

		InitMaterials();

		m_liveOps.Init();
		Stats.SetStat("sessionsContiguous", 0);

		m_news.Init();
		
		splash.SetProgress(0.09f);
		yield return null;

		LeanTween.init();

		m_slowMo.Init();
		splash.SetProgress(0.11f);
		yield return null;

		m_gameState.Init();
		splash.SetProgress(0.14f);
		yield return null;

		NativeUtils.Init();

		// The entity manager is created from the prefab, renamed to drop Unity's "(Clone)" suffix,
		// and parented under this object.
		m_entities = Instantiate<EntityManager>(m_entitiesPrefab);
		m_entities.name = m_entitiesPrefab.name;
		m_entities.transform.parent = transform;
		m_entities.Init();
		splash.SetProgress(0.25f);
		yield return null;

		InitStore();
		m_liveEvents.Init();
		m_liveEvents.UnlockTrialItems();
		m_inventory.Init();
		splash.SetProgress(0.3f);
		yield return null;

		m_offers.Init();
	
		m_camera = Instantiate<GameCamera>(m_cameraPrefab);
		m_camera.name = m_cameraPrefab.name;
		m_camera.Init();

		InitGameServices();
		m_scoreboard.Init();
		
		splash.SetProgress(0.43f);
		yield return null;

		m_level = Instantiate<Level>(m_levelPrefab);
		m_level.name = m_levelPrefab.name;
		m_inventory.SetThemeToSelected();
		m_level.Init();
		splash.SetProgress(0.5f);
		yield return null;

		m_dailyChallenge.Init();

		InitSound();
		splash.SetProgress(0.63f);
		yield return null;

		UI uiPrefab = Resources.Load<UI>(UI_PATH);
		splash.SetProgress(0.7f);
		yield return null;

		m_ui = Instantiate<UI>(uiPrefab);
		m_ui.Init();

		splash.SetProgress(0.8f);
		yield return null;

		StringTable.LocaliseAll();
		splash.SetProgress(0.85f);
		yield return null;

		m_customCharacters.Init();

		InitAds();

		splash.SetProgress(0.98f);
		yield return null;

		// The post-init steps run after the title screen is shown.
		UI.ToTitle();

		Level.PostInit();
		if (m_newVersion) {
			OnVersionUpdatePostInit();
		}

		CloudInit();
		m_backend.Init();
		
		TeltaVanAnalytics.Init();
		TeltaVanAnalytics.PostInternetConnectionStatus();

		m_protoPush.Init();
		m_liveEvents.PostInit();
		UI.Title.ShowFrenzy(LiveEvents.IsFrenzyActive());
		if (LiveEvents.IsFrenzyActive()) {
			UI.InGame.HideEntireScorePanel();
		}

		// Music starts one second later through a LeanTween delayed call instead of during the
		// load.
		LeanTween.delayedCall(1f, StartMusic);

		// Seeds the pause timestamp so GetTimeSincePause has a value before the app has ever been
		// left.
		m_timePaused = Backend.GetNow();
		
		// This is the only place the flag is set. It enables Update, LateUpdate, the focus
		// handlers and GetTimeSincePause.
		m_isInited = true;
		splash.SetProgress(1f);
		// Waits for as long as ToWhite reports, then destroys the splash and fades in the UI.
		yield return new WaitForSeconds(splash.ToWhite());
		DestroyImmediate(splash.gameObject);
		m_ui.DoInitialFade();
		Resources.UnloadUnusedAssets();
		yield return null;
	}

	private void Init() {
		StartCoroutine(SequenceLoad());
	}
	
	void InitMaterials() {
		// Instantiate on a Material makes a copy, so changes to the chameleon material leave the
		// prefab asset untouched.
		m_spriteMaterialChameleon = Instantiate(m_spriteMaterialChameleonPrefab);
	}

	void OnVersionUpdatePreInit() {
		m_inventory.OnVersionUpdatePreInit();
	}

	public void OnVersionUpdatePostInit() {
		Save.SetIntValue(GameSave.KeyInt.RATE_US_STATUS, 3);
		NativeUtils.SetRateUsReminder();

		m_inventory.OnVersionUpdatePostInit();
		m_offers.OnVersionUpdate();
	}

	private void CloudInit() {
		GoogleSaveManager.Init();
	}

	private void InitStore() {
		m_storeManager = new StoreManagerGooglePlay();
		m_storeManager.Init(m_storeSettings);
	}

	private void InitSound() {
		MasterAudio a = Instantiate<MasterAudio>(Resources.Load<MasterAudio>(PATH_MASTER_AUDIO));
		a.name = PATH_MASTER_AUDIO;
		Sound.SetSFXEnabled(Sound.IsSFXEnabled());
		m_musicManager = Instantiate<MusicManager>(m_musicManagerPrefab);
	}

	private void StartMusic()
	{
		MusicManager.PlayMusic("songAmbient");
	}
	
	void InitStringTable() {
		StringTable.Init();
	}

	void InitAds() {
		m_adManager.RegisterAdProvider(new AdProviderIronSource());
		m_adManager.Init();		
	}

	void InitGameServices() {
		// Both services are initialised and report logins to the same handler. Native stays the
		// primary one until EnablePlayfabGameServices switches it.
		m_gameServicesNative = new GameServicesGPGS();
		m_gameServicesNative.Init();

		m_gameServicesPlayfab = new GameServicesPlayfab();
		m_gameServicesPlayfab.Init();

		m_gameServicesPlayfab.OnLoginChanged += OnLoginChanged;
		m_gameServicesNative.OnLoginChanged += OnLoginChanged;

		m_gameServices = m_gameServicesNative;
	}

	void LateUpdate() {
		// Camera runs before level in the late update, and only after loading has finished.
		if (m_isInited) {
			m_camera.LateUpdateCamera();
			Level.LateUpdateLevel();
		}
	}

	void Update() {
		if (m_isInited) {
			if(m_liveEvents.NotNull()){
				m_liveEvents.UpdateEvents();
            }
			
			//track the last time there was a ouch or click to try to detect direct player interaction with the phone
			if(Input.touchCount > 0 || Input.GetMouseButton(0)) m_lastTouchTime = Time.timeSinceLevelLoad;
			
			// The slow-motion control receives the pause flag set by SetGamePaused every frame.
			m_slowMo.UpdateTimeScale(m_gamePaused);
			
			// The state machine is frozen while menus are open, but every other subsystem below
			// still updates.
			if (!UI.InMenus) {
				m_gameState.UpdateFSM();
			}
			
			m_offers.UpdateOffers();

			m_storeManager.UpdateStore();

			m_gameServicesPlayfab.UpdateService(State.IsPlaying);
			m_gameServicesNative.UpdateService(State.IsPlaying);

			m_adManager.UpdateAds(State.IsPlaying);

			m_backend.UpdateBackend();

			m_dailyChallenge.UpdateManager();

			m_inventory.UpdateInventory();

			m_news.Update();

			UpdateSound();

			if (m_protoPush.NotNull()) {
				m_protoPush.Update();
			}
		}
	}

	private void UpdateSound() {
		// Re-evaluated every frame, so the music unmutes as soon as the ad manager stops asking
		// for silence.
		m_musicManager.Mute = AdManager.ShouldSuppressAudio();
	}

	internal void SetPlayer(CharacterBase player) {
		m_player = player;
	}

	internal string GetSelectedCharacter() {
		// Falls back to "monkey" when the saved id is not unlocked or is null or empty. The unlock
		// check runs first, so a missing id reaches IsCharacterUnlocked before the emptiness test.
		string selectedCharId = Save.GetStringValue(GameSave.KeyString.SELECTED_CHAR);
		if ( Inventory.IsCharacterUnlocked(selectedCharId) == false ) {
			selectedCharId = "monkey";
		}
		if (!selectedCharId.NotNullOrEmpty()) {
			selectedCharId = "monkey"; 
		}
		return selectedCharId;
	}

	public void SetSelectedCharacter(string charId ) {
		Save.SetStringValue(GameSave.KeyString.SELECTED_CHAR, charId);
	}

	public void ResetGamePositions() {
		if (Player != null) {
			// The shift is -y - 10. A camera at y=250 gives -260, and the same value goes to the
			// camera and the background panels so they stay aligned.
			float shiftDist = -Camera.Position.y;
			shiftDist -= 10f;
			Camera.ShiftPosition(shiftDist);
			Level.ShiftBackgroundPanels(shiftDist);
		}
	}

	void OnApplicationPause(bool pauseStatus) {
		IronSource.Agent.onApplicationPause(pauseStatus);

	}

	public void OnApplicationFocus(bool focus) {
		// Ignored before the load finishes and after Quit or OnApplicationQuit, so focus loss
		// during the delayed quit does not save or pause again.
		if (m_isInited && !m_quitting) {
			if (focus) {
				OnReturningToApp();
			} else {
				OnLeavingApp();
			}
		}
	}
	
	void OnLeavingApp() {
		// The leave time is recorded first so GetTimeSincePause measures from here. Data is saved
		// without a forced write.
		m_timePaused = Backend.GetNow();
		Offers.OnLeavingApp();
		LiveEvents.OnLeavingApp();
		
		if(PushManager != null)
			PushManager.UpdateLocalNotifications();
		
		SaveData();
		AdManager.LeaveApp();
	}
	void OnReturningToApp() {
		if (m_isInited) {
			Stats.SetStat("sessionsContiguous", 0);
			
			Backend.OnReturnToApp();

			// Asks for a pause, but SetGamePaused applies it only in the playing states it checks.
			SetGamePaused(true);
			State.CurrentState.OnReturnToApp();
			AdManager.ReturnToApp();
		}
	}

	public void Quit()
	{
		Debug.Log("OnApplicationQuit");
		if(PushManager != null)
			PushManager.UpdateLocalNotifications();
		
		// Saves before setting m_quitting. The real Application.Quit runs 0.1 s later through
		// LeanTween, and during that time the flag blocks the focus handlers.
		SaveData();
		m_quitting = true;
		float delay = 0.1f;
		LeanTween.delayedCall(delay, Application.Quit);
	}
 	
	public void OnApplicationQuit() {
		m_quitting = true;
		
		// Cancel running tweens as Unity Editor still runs the animations after the Game[Object] has been destroyed otherwise.
		LeanTween.cancelAll();

		m_inventory.Destroy();
		m_offers.Destroy();
		m_storeManager.Destroy();
		
		Replays.Destroy();
		m_protoPush.Destroy();
	}
	public void SaveData(bool forceWrite=false) {
		// Inventory is saved first, then the stats are serialised into the save string along with
		// first-time events and friend challenges. A disk write is forced only when forceWrite is
		// true.
		m_inventory.Save();
		m_save.SetStringValue(GameSave.KeyString.STATS, m_stats.GetSaveString() );

		m_save.SaveFirstTimeEvents();
		m_backend.SaveFriendChallenges();
		if (forceWrite) {
			m_save.ForceWrite();
		}
	}
	
	public static void OpenFeedbackPage()
	{
		NativeUtils.OpenFeedbackEmail();
	}

	public void OnFirstPlay() {
		NativeUtils.SetRateUsReminder();

		Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_MUSIC, 1);
		Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_SFX, 1);
		Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_HEAD_START, 1);

		string currentLang = NativeUtils.GetAndroidDeviceLanguage();
		Debug.Log("Application First Start : Detected language code as : " + currentLang);
		if (currentLang.NotNullOrEmpty()) {
			LocalizationManager.SetLanguageAndCode(LocalizationManager.GetLanguageFromCode(currentLang), currentLang, true, true);
		}
		TeltaVanAnalytics.PostStartingLanguage();
	}
	
	/// <summary>
	/// Gets the potential sound volume for a sound that occurs at worldYPos based on distance from the camera.
	/// 1 == sound is on screen or above, 0 == sound is too far away to be audible.
	/// </summary>
	/// <returns>The volume falloff.</returns>
	/// <param name="worldYPos">World Y position.</param>
	internal float GetVolumeFalloff(float worldYPos) {
		// The input is the absolute vertical distance to the camera. For example, a sound at y=30
		// with the camera at y=10 maps 20 through the falloff normaliser.
		return m_soundFalloffMapping.GetOutput(Mathf.Abs(worldYPos - Camera.Position.y));
	}

	/// <summary>
	/// How long has it been since the application was paused.
	/// </summary>
	/// <returns>The time since pause.</returns>
	public TimeSpan GetTimeSincePause() {
		// Returns a zero span until loading finishes, because m_timePaused is only seeded at the
		// end of SequenceLoad.
		if (m_isInited) {
			return Backend.GetNow() - m_timePaused;
		}
		return new TimeSpan(0);
	}

	internal void SetGamePaused(bool paused) {
		// Only acts in normal or daily-challenge mode, while playing, outside frenzy and with a
		// player. Otherwise nothing changes, including m_gamePaused.
		if (State.NormalMode || State.DailyChallengeMode) {
			if (State.IsPlaying && !LiveEvents.IsFrenzyActive()) {
				if (Player != null) {
					UI.SetPaused(paused);
					if (paused) {
						MasterAudio.PauseEverything();
						m_musicManager.Quiet = true;
					} else {
						MasterAudio.UnpauseEverything();
						m_musicManager.Quiet = false;
					}
					m_gamePaused = paused;
				}
			}
		}
	}

	internal bool HasRandomCharacterSelected() {
		// The "magicOrb" selection is treated as a random character.
		return GetSelectedCharacter()=="magicOrb";
	}
	
	private void OnLoginChanged(GameServices service) {
		int numCharacters = Inventory.GetNumUnlockedNonPremium();
		// Submits the unlocked non-premium character count at most once per run, on the first
		// login reported by either service. The flag is non-serialised and starts false on each
		// launch.
		if (service.IsLoggedIn() && !m_hasSubmittedTotalCharacters) {
			m_hasSubmittedTotalCharacters = true;
			service.SubmitScore(numCharacters, GameServicesDefines.Leaderboards.TOTAL_CHARACTERS, null);
		}
	}

	internal bool AndroidAllowSharing() {
        return true;
	}

	public static bool IsOnline() {
        return !(Application.internetReachability == NetworkReachability.NotReachable);
	}

	internal static CharacterBase SpawnCharacter(string characterId, Vector3 pos) {
		EntityBase spawned;
		// A custom template with the id takes precedence over the standard character template.
		if (Game.Entities.HasTemplate("characterCustom", characterId)) {
			spawned = Game.Entities.Spawn("characterCustom", characterId, pos);
		} else {
			spawned = Game.Entities.Spawn("character", characterId, pos);
		}
		return spawned as CharacterBase;
	}

	internal static void SwitchPlayerCharacter(CharacterTemplate newCharacter) {
		// Velocity, position and grab node are captured before the despawn, the new character is
		// spawned at the old position, the velocity and grab are reapplied, and then it is set as
		// the player. A null template or a missing current player only logs an error and changes
		// nothing.
		CharacterBase currentCharacter = Instance.m_player;
		if (newCharacter==null) {
			Debug.LogError("SwitchPlayerCharacter: newCharacter is nuull");
			return;
		}
		if (currentCharacter != null) {
			Vector2 oldVelocity = currentCharacter.Rigidbody.velocity;
			Vector2 oldPos = currentCharacter.Rigidbody.position;
			GrabNode node = currentCharacter.Node;

			currentCharacter.Despawn();
			Instance.m_player = null;
			currentCharacter = SpawnCharacter(newCharacter.Id, oldPos);
			Inventory.SetLastUsedCharacter(newCharacter);


			// reapply velocity to new character, or if was grabbing something, grab it.
			currentCharacter.Rigidbody.velocity = oldVelocity;
			if (node.NotNull()) {
				currentCharacter.ForceAttach(node);

			}
			Instance.SetPlayer(currentCharacter);
		} else {
			Debug.LogError("SwitchPlayerCharacter: Player is currently null");
		}
	}
}

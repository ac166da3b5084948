/*
 * Abstract base for the game's states, built on MonoBehaviour: Init stores the parent
 * GameStateMachine, and OnEnter, UpdateState and OnExit are virtual hooks that subclasses extend,
 * along with the required GetId and SettleConditionMet. Each state keeps a SessionState sub-state
 * and per-session values: the session clock, revive flag and grab count. StartSession switches to
 * PLAYING, turns off heavy backend work and then calls OnStartSession. After the next OnEnter, the
 * first UpdateState in which SettleConditionMet holds calls OnStateSettled once, which turns blur
 * off and heavy work back on. SpawnPlayer and OnEnterTitleCommon read and write the shared
 * Game.State.Transisioning value, which decides where the character appears.
 */
using UnityEngine;
using System;
using Spine;

public abstract class GameStateBase : MonoBehaviour
{
	/// <summary>
	/// Sub-state inside a game state; Finished counts both SUCCESS and DEAD as finished.
	/// </summary>
	public enum SessionState
	{
		READY,			// game ready to go 
		PLAYING,		// playing life!!
		DEAD,			// game over
        SUCCESS,        // complete success
        MENUS,			// On menu screen
        CUSTOMIZING     // Editting customising stuff
	}

    public enum SpawnLocation {
            NODE,		
            BOTTOM,	
            LEFT,	
            RIGHT,	
    };


	public SessionState ModeSubState { get { return m_state; } }

	public bool Playing { get { return m_state == SessionState.PLAYING; } }
	public bool Ready { get { return m_state == SessionState.READY; } }
	public bool Dead { get { return m_state == SessionState.DEAD; } }
    public bool Finished { get { return m_state == SessionState.SUCCESS || m_state == SessionState.DEAD; } }
    public bool Customizing { get { return m_state == SessionState.CUSTOMIZING; } }

	protected GameStateMachine m_parent;

	[NonSerialized]
	protected UIScreen m_uiScreen;
	[NonSerialized]
	protected UIScreen m_uiScreenWorldPrefab;

	// data used during each session
	protected float m_sessionTime;
	protected float m_sessionEndTimer;
    protected bool m_hasRevived;

    // session analytics data
    private bool m_settled = false;

    // ANALYTICS
    protected int m_numPlays;
    /// <summary>
    /// Counts node attaches for this state; only the attach that finds it at zero calls OnSelected
    /// on the grabber.
    /// </summary>
    protected int m_numGrabs;

	protected SessionState m_state;
	protected virtual UIScreen GetUIScreenPrefab() { return null; }
	public abstract string GetId();

	/// <summary>
	/// Only m_numPlays is reset here; the session values are reset by InitSessionCommon and
	/// InitForGame.
	/// </summary>
	public virtual void Init(GameStateMachine parent)
	{
		m_parent = parent;
        m_numPlays = 0;
	}

	public virtual void OnEnter()
	{
        // Clearing the flag re-arms the one-shot OnStateSettled check in UpdateState for this
        // entry, so overrides must call base or the hook will not fire again.
        m_settled = false;
    }
	public virtual void OnExit()
	{
	}

    /// <summary>
    /// True once OnStateSettled has run since the last OnEnter.
    /// </summary>
    public bool Settled {
        get { return m_settled; }
    }

    public virtual void UpdateState()
	{
		// The session clock only advances while PLAYING, so time spent in READY, menus or after
		// death does not count.
		if(Playing)
		{
			m_sessionTime += Time.deltaTime;
		}

        // The hook runs before the flag is set, and the flag limits it to one call per entry;
        // while SettleConditionMet stays false, the heavy-work block set by StartSession stays in
        // force.
        if (!m_settled && SettleConditionMet()) {
            OnStateSettled();
            m_settled = true;
        }
	}

    public abstract bool SettleConditionMet();

    public virtual void OnReturnToApp() {
        // Only in normal mode with the state ready does the title screen get its settled callback
        // again.
        if (Game.State.NormalMode && Game.State.IsReady == true) {
            Game.UI.Title.OnTitleSettled();
        }
    }

	public virtual void UpdateStateFixed() { }

    public int NumPlays
    {
        get { return m_numPlays; }
    }
    public bool HasRevived { get { return m_hasRevived; } }

	public float SessionTime { get { return m_sessionTime; } }

	internal virtual void OnPlayerDie(CharacterBase character, bool withEffects){ }

	internal virtual void OnNodeDetach(CharacterBase character){ }

	/// <summary>
	/// Returns true to accept the attach; overrides can refuse it by returning false.
	/// </summary>
	internal virtual bool OnNodeAttach(CharacterBase grabber, GrabNode newNode){ 

        if (m_numGrabs == 0) {
            grabber.OnSelected();
        }
        m_numGrabs++;
		return true;
	}
	
    internal virtual void OnStateSettled() {
        Game.State.AllowBlur = false;
        Game.Backend.AllowHeavyWork = true;
    }

	/// <summary>
	/// m_state becomes PLAYING before OnStartSession runs, so overrides already see Playing as
	/// true, and session time restarts from zero.
	/// </summary>
	protected void StartSession()
	{
        m_sessionTime = 0.0f;
		m_state = SessionState.PLAYING;

        if (Game.State.NormalMode) {
            Game.MusicManager.PlayMusic("songMain");						// Play concert during actual game
            Game.UI.ShowInGame();
        }

        Game.Camera.SetupPassageOffset(GameCamera.OffsetType.NORMAL, false);
        Game.Camera.ResetMinHeight();
        Sound.SetBusVolume("Level", 1.0f);

        Game.Level.CurrentSpawner.RefreshActiveCollectibles();
        Game.Backend.AllowHeavyWork = false;
		OnStartSession();
	}

	protected virtual void OnStartSession() { }
    internal virtual void OnNewPrizes() {
    }

	// common code to call on start when recreating a game since we dont actually change states
    protected void InitSessionCommon() {
        m_sessionEndTimer = 0.0f;
        m_sessionTime = 0.0f;
        Game.Stats.InitSession();
        Game.Inventory.InitSession();
	}

    /// <summary>
    /// Throws if the node is null or despawned. When reviving with "magicOrb" selected, the last
    /// random character's id is spawned instead, so the revived player keeps the same character. If
    /// spawning returns null, "monkey" is spawned at the same node, and the log names the selected
    /// id rather than any revive substitute.
    /// </summary>
    protected CharacterBase SpawnPlayerForSession(GrabNode node, CharacterDefines.SpawnLocations spawnLocation, bool isReviving) {
        if (node.IsNullOrDespawned()) {
            throw new Exception("CharacterSpawnOnInvalidNode");
        }

        string character = Game.Instance.GetSelectedCharacter();
        if (isReviving && character == "magicOrb" && Game.Inventory.LastSelectedRandomCharacter.NotNull()) {
            character = Game.Inventory.LastSelectedRandomCharacter.Id;
        }

        Vector2? spawnPos = node.Transform.position;
        CharacterBase player = Game.SpawnCharacter(character, spawnPos.Value);
        if (player == null) {
            Debug.LogError("Couldnt spawn character " + Game.Instance.GetSelectedCharacter() + " trying default");
            player = Game.SpawnCharacter("monkey", node.Transform.position);
        }

        // The player is registered with SetPlayer before Game.Player.InitSessionPlayer places it
        // at the node, and the level fill only starts after that.
        player.SetUpHatForLocal();
        Game.Instance.SetPlayer(player);

        Game.Player.InitSessionPlayer(node, spawnLocation);
        Game.Level.CommenceLevelFill();
        return player;
    }

    /// <summary>
    /// With resetCamera false, the camera keeps its current setup and target; the stats, inventory
    /// session and revive flag are reset either way.
    /// </summary>
    protected void InitForGame(bool resetCamera = true) {
        InitSessionCommon();
        m_hasRevived = false;
        if (resetCamera) {
            Game.Camera.Init();
            Game.Camera.SetTarget(Game.Level.GetStartNode().Transform, false);
        }
    }

	/// <summary>
	/// Decides whether to replace the current player and where a new one appears, based on
	/// Game.State.Transisioning. A SMOOTH transition never despawns an existing player. NONE and
	/// RIGHT always despawn it. Other transitions keep it if the previous state was LUCKY_SLING in
	/// normal mode, or if prize-wheel mode is already settled with a living player. Example: with
	/// UP and a living player from IN_GAME, the player is despawned, respawned below the start node
	/// with the sling sound, and cheers 0.5 s later.
	/// </summary>
	public void SpawnPlayer()
	{
		if(Game.Player.NotNullOrDespawned() && Game.State.Transisioning != GameStateMachine.Transition.SMOOTH)
		{
			if(Game.State.Transisioning == GameStateMachine.Transition.NONE || Game.State.Transisioning == GameStateMachine.Transition.RIGHT)
			{
				Game.Player.DespawnPersistentParticles();
				Game.Player.DespawnPlayer();
			}
			else
			{
                if (Game.State.PrevStateID == "LUCKY_SLING" && Game.State.NormalMode) {
                    // skip despawn since we can keep it right now
                }
                else if (Game.State.PrizeWheelMode && SettleConditionMet() && !Game.Player.IsDead) {
                    // LUCKY_SLING will try to despawn the player if we are in  prize wheel mode already settled.
                }
                else {
				    Game.Player.DespawnPlayer();
                }
            }
		}
		
        if(Game.Player.IsNullOrDespawned())
       {
				// The enum names the transition's direction, while the spawn location is the
				// opposite side: LEFT spawns on the RIGHT, RIGHT on the LEFT, and UP and SMOOTH
				// spawn BELOW; anything else spawns on the node itself.
				switch(Game.State.Transisioning)
				{
				case GameStateMachine.Transition.LEFT:
					SpawnPlayerForSession(Game.Level.GetStartNode(), CharacterDefines.SpawnLocations.RIGHT, false);
					break;
				
				case GameStateMachine.Transition.RIGHT:
					SpawnPlayerForSession(Game.Level.GetStartNode(), CharacterDefines.SpawnLocations.LEFT, false);
					break;
				
				case GameStateMachine.Transition.UP:
					SpawnPlayerForSession(Game.Level.GetStartNode(), CharacterDefines.SpawnLocations.BELOW, false);
                    // The cheer is delayed, so DoPlayerCheer checks again that the player still
                    // exists when it fires.
                    LeanTween.delayedCall(0.5f, DoPlayerCheer);
                    Sound.Play(Game.Player.Template.m_soundSling);
					break;

                case GameStateMachine.Transition.SMOOTH:
                    SpawnPlayerForSession(Game.Level.GetStartNode(), CharacterDefines.SpawnLocations.BELOW, false);
                    LeanTween.delayedCall(0.5f, DoPlayerCheer);
                    break;

				default:
					SpawnPlayerForSession(Game.Level.GetStartNode(), CharacterDefines.SpawnLocations.NODE, false);
					break;
				}
		}		

		// After spawning, every transition except RIGHT is consumed by resetting it to NONE; NONE
		// already is, and RIGHT is left set.
		if(Game.State.Transisioning != GameStateMachine.Transition.NONE && Game.State.Transisioning != GameStateMachine.Transition.RIGHT)
		{
			Game.State.Transisioning = GameStateMachine.Transition.NONE;
		}
	}

    private void DoPlayerCheer() {
        if (Game.Player.NotNullOrDespawned()) {
            Game.Player.DoCheer();
        }
    }

    internal virtual void OnLoggedIn() {
    }

    /// <summary>
    /// Shared entry routine for title-style states: it sets the wheel mode, starts ambient music
    /// unless a frenzy event is active, and resets the session and camera through InitForGame. It
    /// then picks the transition from the previous state's id, which SpawnPlayer uses later.
    /// isLuckySling only selects the title's prize-wheel mode.
    /// </summary>
    protected void OnEnterTitleCommon(bool isLuckySling) {
        Game.UI.Title.SetPrizeWheelMode(isLuckySling);
        if (!Game.LiveEvents.IsFrenzyActive()) {
            // put the ambient song on
            Game.MusicManager.PlayMusic("songAmbient");
        }

        InitForGame();

        // swing in from the left
        switch (m_parent.PrevStateID) {
            case "PACHINKO":
                Game.Camera.ResetPosition();
                break;
            case "CHALLENGE":
                Game.Inventory.SetThemeToSelected();
                break;
            case "CHAR_SELECT":
                m_hasRevived = false;
                m_state = SessionState.READY;
                Game.State.Transisioning = GameStateMachine.Transition.SMOOTH;
                break;
            // Coming back from a game turns blur on (except on first entry) and plays the upward
            // sling-in.
            case "IN_GAME":
                if (!Game.State.FirstEntry) {
                    m_parent.AllowBlur = true;
                }
                Game.State.Transisioning = GameStateMachine.Transition.UP;
                break;
            case "LUCKY_SLING":
                if (Game.State.NormalMode) {
                    Game.State.Transisioning = GameStateMachine.Transition.SMOOTH;             // slide back down from the prize wheel
                }
                break;

            default:
                break;
        }

        // play the 'sling' sound when we startup
        if (Game.State.FirstEntry) {
            // Overrides whatever the switch above chose, including SMOOTH.
            Game.State.Transisioning = GameStateMachine.Transition.UP;
        }

        // The prize rack session is set up only when it is not already active, so a rack carried
        // over from a previous visit keeps its state.
        if (!Game.Level.PrizeRack.IsActive()) {
            Game.Level.PrizeRack.InitSession();
        }

        Game.Level.SetBaseActive(true);
        Game.Level.PrizeRack.EnableRenderMode(true, false);
        Game.Camera.ResetMinHeight();           // this seems required specifically when returning from prize wheel
    }

}

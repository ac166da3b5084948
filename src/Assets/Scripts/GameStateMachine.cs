/*
 * Runs the game's finite state machine: it holds a serialized set of state objects, registers each
 * by its id, and forwards frame updates, login, grab-node, death and prize events to whichever
 * state is current. Init must run before any update or query, because it fills the id lookup and
 * the typed quick references and sets the normal game as the starting state without calling its
 * OnEnter. SwitchState records the previous state so states can ask where they came from. The mode
 * properties and guarded helpers compare the current state against those typed references, so
 * state-specific calls are ignored while another mode is active.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameStateMachine : MonoBehaviour
{
	[SerializeField] private GameStateBase[] m_states = null;
	[NonSerialized] private GameStateBase m_currentState = null;
	[NonSerialized] private GameStateBase m_prevState = null;
	/// <summary>
	/// Filled by Init from m_states, keyed by each state's GetId(); a later state with a duplicate
	/// id replaces an earlier one.
	/// </summary>
	[NonSerialized] private Dictionary<string, GameStateBase> m_stateLookup = new Dictionary<string, GameStateBase>();
	/// <summary>
	/// Starts true and is only set false by the normal game state on entry, so it marks the very
	/// first entry into the normal game.
	/// </summary>
	[NonSerialized] private bool m_firstEntry = true;
    
    //State quick references.
    private GameStateNormalGame     m_stateNormal;
	private GameStatePachinko       m_statePachinko;
	private GameStateCharSelect     m_stateCharSelect;
	private GameStateDailyChallenge m_stateDailyChallenge;
	private GameStateLuckySling     m_stateLuckySling;
	private GameStateCustomize      m_stateCustom;

	/// <summary>
	/// Transition value read and written through Transisioning; the grab-node handlers reset it to
	/// NONE.
	/// </summary>
	private Transition				m_transisioning = Transition.LEFT;
	private bool					m_allowBlur = false;

	public string CurrentStateID { get { return m_currentState.GetId(); } }
	public GameStateBase CurrentState { get { return m_currentState; } }
	public string PrevStateID { get { return m_prevState.NotNull() ? m_prevState.GetId() : string.Empty; } }

    /// <summary>
    /// stateId must be one that Init registered. The current state is swapped before the old one's
    /// OnExit runs, so an exiting state sees the incoming id through CurrentStateID and an entering
    /// state sees the outgoing one through PrevStateID.
    /// </summary>
    public void SwitchState(string stateId)
    {
        var state = m_stateLookup[stateId];
        if (state.NotNull())
        {
			m_prevState = m_currentState;
			m_currentState = state;

			// On the first switch after Init the previous state is the normal game that Init
			// assigned, so it receives OnExit even though it never had OnEnter called.
			if (m_prevState != null)
				m_prevState.OnExit();

			m_currentState.OnEnter();
        }
    }

    public void UpdateFSM()
    {
        m_currentState.UpdateState();
    }

    public void UpdateFSMFixed()
    {
        m_currentState.UpdateStateFixed();
    }

    /// <summary>
    /// Must be called once before UpdateFSM, UpdateFSMFixed or any mode query, since those
    /// dereference m_currentState.
    /// </summary>
    public void Init()
    {
        m_prevState = null;

        //init states.
        for (int i = 0; i < m_states.Length; i++)
        {
            m_states[i].Init(this);
            m_stateLookup[m_states[i].GetId()] = m_states[i];
        }

		//get reference to each.
		m_stateNormal = GetState<GameStateNormalGame>();
		m_statePachinko = GetState<GameStatePachinko>();
		m_stateCharSelect = GetState<GameStateCharSelect>();
		m_stateDailyChallenge = GetState<GameStateDailyChallenge>();
		m_stateLuckySling = GetState<GameStateLuckySling>();
		m_stateCustom = GetState<GameStateCustomize>();

		//must set initial state.
		m_currentState = m_stateNormal;

        // Login notifications are routed to whichever state is current at the time they arrive.
        Game.Backend.OnLoggedInSuccessfully += OnLoggedIn;
    }

    void OnLoggedIn()
    {
        m_currentState.OnLoggedIn();
    }

    /// <summary>
    /// Matches the exact runtime type, so a subclass of TSpecificClass is not returned; yields null
    /// when no serialized state has that type.
    /// </summary>
    internal TSpecificClass GetState<TSpecificClass>() where TSpecificClass : class
    {
        for(int i = 0; i < m_states.Length; ++i)
            if(m_states[i].GetType() == typeof(TSpecificClass))
                return m_states[i] as TSpecificClass;

        return null;
    }

	public bool FirstEntry
	{
		get { return m_firstEntry; }
		set { m_firstEntry = value; }
	}

	public bool PachinkoMode { get { return m_currentState == m_statePachinko; } }
	public bool CharSelectMode { get { return m_currentState == m_stateCharSelect; } }
	public bool PrizeWheelMode { get { return m_currentState == m_stateLuckySling; } }
	public bool NormalMode { get { return m_currentState == m_stateNormal; } }
	public bool DailyChallengeMode { get { return m_currentState == m_stateDailyChallenge; } }
	public bool CustomMode { get { return m_currentState == m_stateCustom; } }

	//Whether or not the state is currently in the playing state.
	public bool IsPlaying { get { return m_currentState.Playing; } }
	public bool IsReady { get { return m_currentState.Ready; } }

	internal bool IsComingFromLuckySling()
	{
		return m_prevState.NotNull() && m_prevState.GetId() == "LUCKY_SLING";
	}

	internal bool IsComingFromCharacterSelect()
	{
		return m_prevState.NotNull() && m_prevState.GetId() == "CHAR_SELECT";
	}

	/// <summary>
	/// Lets the current state react to a character letting go of a node, then clears the transition
	/// value.
	/// </summary>
	internal void OnNodeDetach(CharacterBase character)
	{
		m_currentState.OnNodeDetach(character);
		
		//when the player leaves the state, clear the transition state
		// just in case of edge-cases which might have it set.
		Game.State.Transisioning = Transition.NONE;
	}

	/// <summary>
	/// The level is told about the grab first, then the transition is cleared, then the current
	/// state decides the result returned to the caller.
	/// </summary>
	internal bool OnNodeAttach(CharacterBase character, GrabNode newNode)
	{
		Game.Level.OnGrabNode();

		//when the player leaves the state, clear the transition state
		// just in case of edge-cases which might have it set.
		Game.State.Transisioning = Transition.NONE;
		
		//Now the state has access to everything it needs to process it's version of 
		//node attach events.
		return m_currentState.OnNodeAttach(character, newNode);
	}
	
	internal void OnNewPrizes()
	{
		m_currentState.OnNewPrizes();
	}

	/// <summary>
	/// A deferred purchase is only delivered in normal or prize-wheel mode while the state is
	/// ready, no menu is open and the player exists and is attached to a node.
	/// </summary>
	internal bool CanReceiveDeferredPurchase()
	{
        return (
            ((NormalMode || PrizeWheelMode) &&
            IsReady && !Game.UI.InMenus &&
            Game.Player.NotNull() && Game.Player.IsAttached));
	}
	
	/// <summary>
	/// Only reports a revive while the normal game is current; any other mode gives false even if
	/// the normal state revived earlier.
	/// </summary>
	public bool HasRevived
	{
		get
		{
			if (m_currentState == m_stateNormal)
			{
				if (m_stateNormal.HasRevived)
				{
					return true;
				}
			}
			return false;
		}
	}
    public float SessionTime { get { return CurrentState.SessionTime; } }

    public enum Transition
    {
        LEFT,
        RIGHT,
        NONE,
		UP,
		SMOOTH,
    }

	/// <summary>
	/// In pachinko, prizes may change only before a run is ready, during play, or before it has
	/// finished; every other mode always allows it.
	/// </summary>
	internal bool CanChangePrizes()
	{
        if(PachinkoMode)
        {
            var current = CurrentState;
            return !(current.Playing || current.Ready || current.Finished);
        }
        else
        {
            return true;
        }
        
	}

	/// <summary>
	/// Always reads the normal game's score, regardless of which state is current.
	/// </summary>
	public Scoring Score
	{
		get { return m_stateNormal.Score; }
	}

	public Transition Transisioning
	{
		get { return m_transisioning; }
		set { m_transisioning = value; }
	}

	internal void OnPlayerDie(CharacterBase character, bool withEffects)
	{
		CurrentState.OnPlayerDie(character, withEffects);
	}

	/// <summary>
	/// Only a normal-game run can have a revive node; other modes give false.
	/// </summary>
	internal bool HasReviveNode()
	{
		//we're only interested in normal flow builds.
		return m_currentState == m_stateNormal && 
			m_stateNormal.HasReviveNode();
	}

	/// <summary>
	/// ForcePachinkoWin, StartPachinko and ResetPachinko are no-ops unless pachinko is the current
	/// state.
	/// </summary>
	internal void ForcePachinkoWin()
	{
		if (m_currentState != m_statePachinko)
		{
			return;
		}
		m_statePachinko.ForcePachinkoWin();
	}
	internal void StartPachinko()
	{
		if (m_currentState != m_statePachinko)
		{
			return;
		}
		m_statePachinko.StartPachinko();
	}
	/// <summary>
	/// Ignored unless the normal game is current; relies on a revive node having been set when the
	/// player died.
	/// </summary>
	internal void RewardRevive()
	{
		if (m_currentState != m_stateNormal)
			return;
		
		m_stateNormal.DoRevive();
	}

	public bool AllowBlur
	{
		get
		{
			// Blur is only reported as allowed in normal or daily challenge mode, even if the flag
			// was set while in another mode.
			return (NormalMode || DailyChallengeMode) && m_allowBlur;
		}
		set
		{
			m_allowBlur = value;
		}
	}

	/// <summary>
	/// Picks the prize wheel or the normal game as the title state. Example: with "firstPrizeWheel"
	/// not yet registered, a persistent "sessions" stat of 3, no frenzy event and no dialog
	/// showing, promoted is true and the machine switches to "LUCKY_SLING".
	/// </summary>
	public void ToTitle()
	{
		//first of all, are we allowed to show prize wheel ? i.e. not waiting on events to play
		//or live event active
        bool promoted = !Game.Save.FirstTimeEvents.IsTutorialEventRegistered("firstPrizeWheel") &&
            Game.Stats.GetStatPersistent("sessions") >= 2f;

        bool showPrizeWheel =
            (!Game.LiveEvents.IsFrenzyActive() && 
            !Game.UI.Dialog.IsShowingDialog()) && 
            (promoted || Game.Offers.IsPrizeWheelTime());

		if (showPrizeWheel)
			SwitchState("LUCKY_SLING");
		else
			SwitchState(GameStateNormalGame.ID);
	}

	/// <summary>
	/// Only the daily challenge state is told about the finish node; any other mode ignores it.
	/// </summary>
	public void OnFinishNodeSpawned(float height)
	{
		if (m_currentState != m_stateDailyChallenge)
		{
			return;
		}
		m_stateDailyChallenge.OnFinishNodeSpawned(height);
	}

	internal void ResetPachinko()
	{
		if (m_currentState != m_statePachinko)
		{
			return;
		}
		
		m_statePachinko.ResetPachinko();
	}
}

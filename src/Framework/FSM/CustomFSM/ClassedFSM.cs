/*
 * Runs a state machine whose states are MonoBehaviour components, each subclassing ClassedFSMState
 * and naming itself with a string id. ClassedFSM.Init gives every serialized state a reference
 * back to the machine, indexes the states by id and enters the first one. The owner then drives
 * the active state through UpdateFSM and UpdateFSMFixed. SwitchState runs OnExit on the old state
 * before OnEnter on the new one. Init must run before any update or CurrentStateID call, because
 * those read the current state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// For more complex FSM usages (e.g. when new FSM states are defined in code)
/// </summary>
public abstract class ClassedFSMState : MonoBehaviour
{
    protected ClassedFSM m_parent;

    /// <summary>
    /// used for state transitions
    /// </summary>
    public abstract string GetId();

    public virtual void Init(ClassedFSM parent)
    {
        m_parent = parent;
    }

    public virtual void OnEnter()
    {

    }

    public virtual void OnExit()
    {

    }

    public virtual void UpdateState()
    {

    }

    public virtual void UpdateStateFixed()
    {

    }
}

public class ClassedFSM : MonoBehaviour
{
    [SerializeField]
    ClassedFSMState[] m_states;

    ClassedFSMState m_currentState, m_prevState;

    [NonSerialized]
    private Dictionary<string, ClassedFSMState> m_stateLookup = new Dictionary<string, ClassedFSMState>();

    public string CurrentStateID => m_currentState.GetId();
    public ClassedFSMState CurrentState => m_currentState;

    public void SwitchState(string stateId)
    {
        // The dictionary indexer throws KeyNotFoundException for an id that Init did not register.
        var newState = m_stateLookup[stateId];
        if (newState.NotNull())
        {
            m_prevState = m_currentState;
            if (m_prevState != null){
                m_prevState.OnExit();
            }
            m_currentState = newState;
            m_currentState.OnEnter();
        }
    }

    public void UpdateFSM() => m_currentState.UpdateState();

    public void UpdateFSMFixed() => m_currentState.UpdateStateFixed();

    public void Init()
    {
        m_prevState = null;
        for (int i = 0; i < m_states.Length; i++)
        {
            m_states[i].Init(this);
            // If two states share an id, the later array entry replaces the earlier one.
            m_stateLookup[m_states[i].GetId()] = m_states[i];
        }
        // The first array entry is always the starting state, so an empty array throws here.
        SwitchState(m_states[0].GetId());
    }

    // annoyingly inelegant but the only way I could figure out how to do it
    internal TSpecificClass GetState<TSpecificClass>() where TSpecificClass : class
    {
        for (int i = 0; i < m_states.Length; i++)
        {
            // Only the exact runtime type matches, so a subclass of TSpecificClass is not found,
            // and the first match in array order wins.
            if (m_states[i].GetType() == typeof(TSpecificClass))
            {
                return m_states[i] as TSpecificClass;
            }
        }
        return null;
    }
}

/*
 * Runs an integer-keyed state machine whose behaviour comes from delegates: an optional entry
 * action and a per-frame update action for each state. A subclass changes state with
 * InternalSetState. The owner calls Update each frame, which adds Time.deltaTime to the time spent
 * in the state and then runs that state's update action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class FunctionalFSM
{
    protected int m_state, m_statePrev;
    float m_stateTime;

    Dictionary<int, Action> m_updates = new Dictionary<int, Action>();
    Dictionary<int, Action> m_entry = new Dictionary<int, Action>();
    public FunctionalFSM()
    {
        m_stateTime = 0;
        // -1 means no state yet, so a first InternalSetState(0) still counts as a change.
        m_statePrev = m_state = -1;
    }

    public float Time => m_stateTime;

    public float GetTimeScaled(float period) => (m_stateTime / period).ClampToCeiling(1);

    public bool IsFinished(float statePeriod) => m_stateTime > statePeriod;

    protected void InternalSetState(int newState)
    {
        if (newState != m_state)
        {
            m_statePrev = m_state;
            m_state = newState;
            if (m_entry.TryGetValue(m_state, out Action a))
            {
                a?.Invoke();
            }
            // The timer is cleared after the entry action, so that action still reads the previous
            // state's time. Setting the state that is already current does nothing.
            m_stateTime = 0;
        }
    }

    /// <summary>
    /// Will overwrite if exists
    /// </summary>
    public void SetUpdateFunc(int state, Action action) => m_updates[state] = action;

    /// <summary>
    /// Will overwrite if exists
    /// </summary>
    public void SetEntryFunc(int state, Action action) => m_entry[state] = action;
    public void Update()
    {
        m_stateTime += UnityEngine.Time.deltaTime;
        if (m_updates.TryGetValue(m_state, out Action a))
        {
            a?.Invoke();
        }
    }
}

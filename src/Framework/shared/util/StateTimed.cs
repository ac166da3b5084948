/*
 * Tracks an integer state and how long it has been held. SetState resets the timer even when the
 * state is unchanged, and Update adds Time.deltaTime each frame.
 */
using UnityEngine;

public class StateTimed
{
    protected int m_state, m_statePrev;
    float m_stateTime;

    public StateTimed()
    {
        m_stateTime = 0;
        m_statePrev = m_state = 0;
    }

    public float Time => m_stateTime;

    public float GetTimeScaled(float period) => (m_stateTime / period).ClampToCeiling(1);

    public bool IsFinished(float statePeriod) => m_stateTime > statePeriod;

    protected void SetState(int newState)
    {
        m_statePrev = m_state;
        m_state = newState;
        m_stateTime = 0;
    }

    public void Update()
    {
        m_stateTime += UnityEngine.Time.deltaTime;
    }
}

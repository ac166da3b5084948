/*
 * Decides on each call whether a single item fires, with a chance that regrows by a flat
 * m_regrowth per call up to m_maxChance. A hit returns the item, zeroes the chance and restarts
 * the cooldown. A miss, a pending cooldown or missing params returns null.
 */
using UnityEngine;
public class RegrowthSelectorOneShot<T> where T : class
{
    RegrowthSelectionParams m_params;
    float m_currentChance;
    int m_nonSelectTicks;
    T m_item;
    public RegrowthSelectorOneShot(T item, RegrowthSelectionParams selectParams )
    {
        m_item = item;
        SetParams(selectParams);
    }

    public T Item => m_item;

    public void SetParams(RegrowthSelectionParams selectParams)
    {
        m_params = selectParams;
        Init();
    }

    public void Init()
    {
        if (m_params.NotNull())
        {
            m_currentChance = m_params.m_maxChance;
            m_nonSelectTicks = 0;
        }
    }

    internal void ZeroCurrentChance()
    {
        m_currentChance = 0;
    }

    public T Select()
    {
        if (m_params.NotNull())
        {
            // Counts down on every call. With a cooldown of 3, the two calls after a hit are
            // blocked and the third regrows and rolls.
            m_nonSelectTicks--;
            if (m_nonSelectTicks <= 0)
            {
                m_currentChance += m_params.m_regrowth;
                m_currentChance = m_currentChance.ClampToCeiling(m_params.m_maxChance);
                if (Random.Range(0.0f, 1.0f) < m_currentChance)
                {
                    m_currentChance = 0;
                    m_nonSelectTicks = m_params.m_nonSelectTicks;
                    return m_item;
                }
            }
        }
        return null;
    }
}

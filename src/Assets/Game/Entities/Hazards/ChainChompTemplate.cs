/*
 * Holds designer-set tuning for the chain hazard, read-only; ChainChomp copies AggroTime and
 * FireDelay into its timers in InitTemplate.
 */
using UnityEngine;

public class ChainChompTemplate : EntityTemplateBase
{
    [SerializeField]
    private float m_aggroTime;

    [SerializeField]
    private float m_fireDelay;


    public float AggroTime
    {
        get
        {
            return m_aggroTime;
        }
    }
    public float FireDelay
    {
        get
        {
            return m_fireDelay;
        }
    }
}

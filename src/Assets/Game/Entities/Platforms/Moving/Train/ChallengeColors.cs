/*
 * Returns colours from the scheme chosen by Game.Level.CurrentScheme. Every getter indexes
 * m_colorSchemes with that value, so the array needs an entry for each scheme index the level can
 * report.
 */
using UnityEngine;

public class ChallengeColors : MonoBehaviour {

    [SerializeField]
    ChallengeColorDefines[] m_colorSchemes;

    //Getters and setters
    internal ChallengeColorDefines[] ColorSchemes { get => m_colorSchemes; set => m_colorSchemes = value; }

    //Methods
    internal Color GetBackingColor()
    {
        return m_colorSchemes[Game.Level.CurrentScheme].m_backingColor;
    }

    internal Color GetLightTextColor()
    {
        return m_colorSchemes[Game.Level.CurrentScheme].m_lightTextColor;

    }
    internal Color GetChallengeHeadingBacking()
    {
        return m_colorSchemes[Game.Level.CurrentScheme].m_headingBacking;

    }
    internal Color GetEffectsColor()
    {
        return m_colorSchemes[Game.Level.CurrentScheme].m_effectsColor;
    }
}

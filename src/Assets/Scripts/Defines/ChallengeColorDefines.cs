using System;
using UnityEngine;

/// <summary>
/// One color scheme of the daily challenge tower (ChallengeColors.m_colorSchemes), set in the inspector.
/// </summary>
[Serializable]
public class ChallengeColorDefines
{
	public Color m_backingColor;
	public Color m_lightTextColor;
	public Color m_headingBacking;
	public Color m_effectsColor;
	/// <summary>The three colors the background gradient meshes blend between.</summary>
	public Color[] m_gradientColors = new Color[3];
}

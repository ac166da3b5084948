using System;
using UnityEngine;

/// <summary>
/// Maps an input range onto an output range in a straight line (pull distance to jump speed, distance to sound volume,
/// level to spawn distance, ...). Inputs beyond either end give that end's output.
/// </summary>
[Serializable]
public class RangeNormaliser
{
	[SerializeField] float m_inputLower = 0f;
	[SerializeField] float m_inputUpper = 1f;
	[SerializeField] float m_outputLower = 0f;
	[SerializeField] float m_outputUpper = 1f;

	public float InputLower { get { return m_inputLower; } }
	public float InputUpper { get { return m_inputUpper; } }
	public float OutputUpper { get { return m_outputUpper; } }

	// 0 at InputLower, 1 at InputUpper, clamped between
	public float Normalise(float input)
	{
		return Mathf.InverseLerp(m_inputLower, m_inputUpper, input);
	}

	public float GetOutputFromNormalised(float normalised)
	{
		return Mathf.Lerp(m_outputLower, m_outputUpper, normalised);
	}

	public float GetOutput(float input)
	{
		return GetOutputFromNormalised(Normalise(input));
	}
}

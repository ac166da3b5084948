/*
 * Float wrappers over Mathf.Abs and System.Math.Sign.
 */
using UnityEngine;

// Short float functions.
public static class SFn
{
	public static float Abs(float value)
	{
		return Mathf.Abs(value);
	}

	// -1, 0 or 1
	public static float Sign(float value)
	{
		// The int result is widened to float.
		return System.Math.Sign(value);
	}
}

/*
 * Checks that both UtilAngles methods give the expected vector, to four decimal places, for an
 * angle in degrees and for the same angle converted with DEG_TO_RAD.
 */
using UnityEngine;
using Xunit;

// UtilAngles: the unit vector of an angle, counter-clockwise from +x.
public class UtilAnglesTests
{
	/// <summary>
	/// The 405 case wraps past a full turn to 45 degrees, so both components are about 0.7071.
	/// </summary>
	[Theory]
	[InlineData(0f, 1f, 0f)]
	[InlineData(90f, 0f, 1f)]
	[InlineData(180f, -1f, 0f)]
	[InlineData(-90f, 0f, -1f)]
	[InlineData(405f, 0.70710678f, 0.70710678f)]
	public void AngleVectorInDegreesAndRadians(float degrees, float x, float y)
	{
		Vector2 v = UtilAngles.AngleVector(degrees);
		Assert.Equal(x, v.x, 4);
		Assert.Equal(y, v.y, 4);
		Vector2 r = UtilAngles.AngleRadiansVector(degrees * UtilAngles.DEG_TO_RAD);
		Assert.Equal(x, r.x, 4);
		Assert.Equal(y, r.y, 4);
	}
}

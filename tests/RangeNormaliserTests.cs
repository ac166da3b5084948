using UnityEngine;
using Xunit;

// Pull distance to jump speed, camera distance to sound volume, level to spawn distance.
public class RangeNormaliserTests
{
	// pull distance 1..3 to jump speed 2..12, as a prefab sets it
	static RangeNormaliser Jump() { return JsonUtility.FromJson<RangeNormaliser>("{\"m_inputLower\":1,\"m_inputUpper\":3,\"m_outputLower\":2,\"m_outputUpper\":12}"); }

	[Theory]
	[InlineData(1f, 2f)]     // at the lower end
	[InlineData(3f, 12f)]    // at the upper end
	[InlineData(2f, 7f)]     // half way
	[InlineData(-5f, 2f)]    // below: the lower end's output
	[InlineData(40f, 12f)]   // beyond: the upper end's output
	public void MapsInputOntoOutputAndHoldsTheEnds(float input, float expected)
	{
		RangeNormaliser jump = Jump();
		// Half way: 2 + (2-1)/(3-1) * (12-2) = 7.
		Assert.Equal(expected, jump.GetOutput(input), 4);
	}

	[Fact]
	public void NormaliseAndOutputFromNormalisedMeetInTheMiddle()
	{
		RangeNormaliser jump = Jump();
		// 1.5 lies a quarter of the way from 1 to 3, and 9 lies beyond 3, so it holds at 1.
		Assert.Equal(0.25f, jump.Normalise(1.5f), 4);
		Assert.Equal(1f, jump.Normalise(9f), 4);
		// 0.3 of the way from 2 to 12 is 2 + 3 = 5.
		Assert.Equal(5f, jump.GetOutputFromNormalised(0.3f), 4);
		Assert.Equal(12f, jump.OutputUpper);
	}
}

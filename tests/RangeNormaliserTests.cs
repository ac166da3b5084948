using Xunit;

// Pull distance to jump speed, camera distance to sound volume, level to spawn distance.
public class RangeNormaliserTests
{
	[Theory]
	[InlineData(1f, 2f)]     // at the lower end
	[InlineData(3f, 12f)]    // at the upper end
	[InlineData(2f, 7f)]     // half way
	[InlineData(-5f, 2f)]    // below: the lower end's output
	[InlineData(40f, 12f)]   // beyond: the upper end's output
	public void MapsInputOntoOutputAndHoldsTheEnds(float input, float expected)
	{
		RangeNormaliser jump = new RangeNormaliser(1f, 3f, 2f, 12f);
		Assert.Equal(expected, jump.GetOutput(input), 4);
	}

	[Theory]
	[InlineData(0f, 1f)]
	[InlineData(5f, 0.5f)]
	[InlineData(30f, 0f)]
	public void FallingOutputRange(float distance, float expected)
	{
		RangeNormaliser falloff = new RangeNormaliser(0f, 10f, 1f, 0f);
		Assert.Equal(expected, falloff.GetOutput(distance), 4);
	}

	[Fact]
	public void NormaliseAndOutputFromNormalisedMeetInTheMiddle()
	{
		RangeNormaliser jump = new RangeNormaliser(1f, 3f, 2f, 12f);
		Assert.Equal(0.25f, jump.Normalise(1.5f), 4);
		Assert.Equal(1f, jump.Normalise(9f), 4);
		Assert.Equal(5f, jump.GetOutputFromNormalised(0.3f), 4);
		Assert.Equal(12f, jump.OutputUpper);
	}
}

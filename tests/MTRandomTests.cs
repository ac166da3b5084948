using Xunit;

// The daily challenge builds its level from a seed: everyone must get the same sequence for it.
public class MTRandomTests
{
	[Fact]
	public void SequenceIsTheStandardMersenneTwisterOne()
	{
		// MT19937's published first outputs for seed 5489: 3499211612, 581869302
		MTRandom random = new MTRandom();
		random.SetSeed(5489);
		// value() divides by 2^32-1, so 1 itself can come out; value(false) divides by 2^32 and
		// stays below 1.
		Assert.Equal((float)(3499211612 / 4294967295.0), random.value());
		Assert.Equal((float)(581869302 / 4294967296.0), random.value(false));
	}

	[Fact]
	public void ValuesStayInTheirRange()
	{
		MTRandom random = new MTRandom();
		random.SetSeed(7);
		for (int i = 0; i < 10000; i++)
		{
			float exclusive = random.value(false);
			// 0.99999994f is the largest float below 1.
			Assert.InRange(exclusive, 0f, 0.99999994f);
			Assert.InRange(random.Range(2f, 5f), 2f, 5f);
		}
	}
}

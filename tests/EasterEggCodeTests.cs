/*
 * Builds a code of north, north, east, west by setting m_sequence directly, then feeds it
 * directions through Test, which returns true while the input keeps matching. The first test shows
 * that completion holds through a later wrong direction until Reset. The second shows that any
 * mismatch throws away the progress made so far.
 */
using Xunit;
using Dir = MapDirection.Id;

// EasterEggCode: a sequence of directions that completes only when followed in order.
public class EasterEggCodeTests
{
	static EasterEggCode Code()
	{
		EasterEggCode code = new EasterEggCode();
		code.m_sequence = new[] { Dir.NORTH, Dir.NORTH, Dir.EAST, Dir.WEST };
		return code;
	}

	[Fact]
	public void CompletesOnTheRightSequenceOnlyAndStaysCompleteUntilReset()
	{
		EasterEggCode code = Code();
		Assert.True(code.Test(Dir.NORTH));
		Assert.True(code.Test(Dir.NORTH));
		Assert.True(code.Test(Dir.EAST));
		Assert.False(code.IsComplete());
		Assert.True(code.Test(Dir.WEST));
		Assert.True(code.IsComplete());

		// Once complete, a wrong direction still returns false, but it does not undo completion;
		// only Reset does.
		Assert.False(code.Test(Dir.SOUTH));
		Assert.True(code.IsComplete());
		code.Reset();
		Assert.False(code.IsComplete());
	}

	[Fact]
	public void AWrongDirectionStartsAgain()
	{
		EasterEggCode code = Code();
		code.Test(Dir.NORTH);
		code.Test(Dir.NORTH);
		Assert.False(code.Test(Dir.SOUTH));
		Assert.True(code.Test(Dir.NORTH));	// a wrong step that is the first one starts the code afresh
		Assert.True(code.Test(Dir.NORTH));
		Assert.True(code.Test(Dir.EAST));
		// After north, north, east the code expects west, so east fails. The next north, north,
		// east, west must then complete from scratch.
		Assert.False(code.Test(Dir.EAST));
		Assert.True(code.Test(Dir.NORTH));
		Assert.True(code.Test(Dir.NORTH));
		Assert.True(code.Test(Dir.EAST));
		Assert.True(code.Test(Dir.WEST));
		Assert.True(code.IsComplete());
	}
}

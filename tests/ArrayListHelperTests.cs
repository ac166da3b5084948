/*
 * Runs each index helper on a three-element array or list, at the ends, just past them and on
 * negatives. InRange accepts 0 to Length-1. ClampRange pins any other index to the nearer end.
 * WrapRange takes the index modulo the length and folds negatives back up. NotNullOrEmpty is false
 * for both an empty array and a null one.
 */
using System.Collections.Generic;
using Xunit;

// ExtensionsArray / ExtensionsList: index checks and clamping that guard the game's table look-ups.
public class ArrayListHelperTests
{
	[Fact]
	public void ArrayIndexHelpers()
	{
		int[] a = { 10, 20, 30 };
		Assert.True(a.InRange(0));
		Assert.True(a.InRange(2));
		Assert.False(a.InRange(3));
		Assert.False(a.InRange(-1));
		Assert.Equal(0, a.ClampRange(-5));
		Assert.Equal(1, a.ClampRange(1));
		Assert.Equal(2, a.ClampRange(7));
		// Wrapping on length 3: -1 gives 2, 3 gives 0 and 7 gives 1. For -7, C#'s remainder is -1,
		// and adding the length once makes it 2.
		Assert.Equal(2, a.WrapRange(-1));
		Assert.Equal(0, a.WrapRange(3));
		Assert.Equal(1, a.WrapRange(7));
		Assert.Equal(2, a.WrapRange(-7));
		Assert.True(a.NotNullOrEmpty());
		Assert.False(new int[0].NotNullOrEmpty());
		Assert.False(((int[])null).NotNullOrEmpty());
	}

	[Fact]
	public void ListIndexHelpers()
	{
		var l = new List<string> { "a", "b", "c" };
		Assert.True(l.InRange(2));
		Assert.False(l.InRange(3));
		Assert.False(l.InRange(-1));
		Assert.Equal(0, l.ClampRange(-1));
		Assert.Equal(2, l.ClampRange(3));
		// An empty list has nothing to pick, so PickRandom must give null (the default for string)
		// rather than throw.
		Assert.Null(new List<string>().PickRandom());
		// Twenty draws stand in for checking that every pick comes from the list, whatever index
		// the random choice lands on.
		for (int i = 0; i < 20; i++) Assert.Contains(l.PickRandom(), l);
	}
}

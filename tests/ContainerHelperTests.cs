/*
 * Reverses a five-element list, a four-element array and an empty array in place: a middle element
 * left where it is, an even number of swaps, and no swaps at all.
 */
using System.Collections.Generic;
using Xunit;

// ExtensionsContainers: reversing a list or an array in place.
public class ContainerHelperTests
{
	[Fact]
	public void ReverseInPlaceForOddAndEvenLengths()
	{
		var odd = new List<int> { 1, 2, 3, 4, 5 };
		odd.Reverse_NoHeapAlloc();
		Assert.Equal(new[] { 5, 4, 3, 2, 1 }, odd);
		var even = new[] { 1, 2, 3, 4 };
		even.Reverse_NoHeapAlloc();
		Assert.Equal(new[] { 4, 3, 2, 1 }, even);
		var empty = new int[0];
		empty.Reverse_NoHeapAlloc();
		Assert.Empty(empty);
	}
}

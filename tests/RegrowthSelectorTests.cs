/*
 * These tests check that Update advances the regrowth ticks, that SelectObject picks among items
 * whose wait has run out, and that SelectObjectAndMask also masks each pick until ClearMasks. They
 * also cover the one-shot selector.
 */
using System.Collections.Generic;
using Xunit;

// RegrowthSelector / RegrowthSelectorOneShot: random picks that do not repeat while an item regrows.
public class RegrowthSelectorTests
{
	[Fact]
	public void PickedItemWaitsItsNonSelectTicks()
	{
		var sel = new RegrowthSelector<string>();
		// With a third argument of 1, every pick must sit out a turn, so two items must alternate
		// over all 40 picks.
		sel.AddSelection("a", new RegrowthSelectionParams(1f, 1f, 1));
		sel.AddSelection("b", new RegrowthSelectionParams(1f, 1f, 1));
		string last = null;
		for (int i = 0; i < 40; i++)
		{
			sel.Update();
			string pick = sel.SelectObject();
			Assert.NotEqual(last, pick);
			last = pick;
		}
	}

	[Fact]
	public void SelectAndMaskNeverRepeatsUntilMasksClear()
	{
		var sel = new RegrowthSelector<int>(3);
		for (int i = 0; i < 3; i++) sel.AddSelection(i, new RegrowthSelectionParams());
		for (int round = 0; round < 2; round++)
		{
			var seen = new HashSet<int>();
			for (int i = 0; i < 3; i++)
			{
				sel.Update();
				Assert.True(seen.Add(sel.SelectObjectAndMask()));
			}
			// Once the masks are cleared, the second round can hand out all three items again.
			sel.ClearMasks();
		}
		// An empty selector answers default(T), which is 0 for int.
		Assert.Equal(default(int), new RegrowthSelector<int>().SelectObject());
	}

	// A chunk selection where no chunk is valid: every item masked, nothing is handed out (not the first item).
	[Fact]
	public void NothingIsPickedOnceEveryItemIsMasked()
	{
		var sel = new RegrowthSelector<string>();
		sel.AddSelection("a", new RegrowthSelectionParams());
		sel.AddSelection("b", new RegrowthSelectionParams());
		sel.Update();
		Assert.NotNull(sel.SelectObjectAndMask());
		Assert.NotNull(sel.SelectObjectAndMask());
		// Once both items are masked, the selector returns null instead of any item.
		Assert.Null(sel.SelectObjectAndMask());
	}

	[Fact]
	public void OneShotFiresThenWaitsItsTicks()
	{
		var shot = new RegrowthSelectorOneShot<string>("coin", new RegrowthSelectionParams(1f, 1f, 3));
		var got = new List<string>();
		for (int i = 0; i < 6; i++) got.Add(shot.Select());
		// A third argument of 3 gives one fire followed by two waits, repeating every three calls.
		Assert.Equal(new[] { "coin", null, null, "coin", null, null }, got);
	}
}

/*
 * These tests check the text for each accuracy, and that SetTime changes the text only when the
 * whole second changes, unless the accuracy is hundredths.
 */
using Xunit;

// TimerString: the clock text "[h:]m[:ss[.cc]]" for a count of seconds.
public class TimerStringTests
{
	/// <summary>
	/// For example, 3725 s is 1 h 2 min 5 s, giving "1:02:05". At MINUTES the seconds are dropped,
	/// so 125 s gives "2".
	/// </summary>
	[Theory]
	[InlineData(TimerString.Accuracy.SECONDS, 65f, "1:05")]
	[InlineData(TimerString.Accuracy.SECONDS, 3725f, "1:02:05")]
	[InlineData(TimerString.Accuracy.SECONDS, 36000f, "10:00:00")]
	[InlineData(TimerString.Accuracy.MINUTES, 3725f, "1:02")]
	[InlineData(TimerString.Accuracy.MINUTES, 125f, "2")]
	[InlineData(TimerString.Accuracy.HUNDREDTHS, 5.5f, "0:05.50")]
	[InlineData(TimerString.Accuracy.HUNDREDTHS, 0.25f, "0:00.25")]
	public void FormatsByAccuracy(TimerString.Accuracy acc, float seconds, string expected)
	{
		var timer = new TimerString();
		timer.SetAccuracy(acc);
		timer.SetTime(seconds);
		Assert.Equal(expected, timer.ToString());
	}

	[Fact]
	public void RedrawsOnlyOnAWholeSecondUnlessHundredths()
	{
		var timer = new TimerString();
		timer.SetTime(65f);
		// 65.9 is still second 65, so the text stays "1:05".
		timer.SetTime(65.9f);
		Assert.Equal("1:05", timer.ToString());
		timer.SetTime(64.9f);
		Assert.Equal("1:04", timer.ToString());
		timer.SetAccuracy(TimerString.Accuracy.HUNDREDTHS);
		// Switching the accuracy reformats the stored 64.9 at once.
		Assert.Equal("1:04.90", timer.ToString());
	}
}

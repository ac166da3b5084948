using System;
using System.Text;
using Xunit;
using TC = ExtensionsStringBuilder.TimerComponent;

// The timers the screens show (prize wheel, daily challenge rollover, event end, challenge times on the boards).
public class TimerTextTests
{
	[Theory]
	[InlineData(0, 1, 2, 3, 0, TC.SECONDS, TC.HOURS, "1:02:03")]      // prize wheel countdown
	[InlineData(1, 2, 0, 5, 0, TC.SECONDS, TC.HOURS, "26:00:05")]     // the max component holds the days too
	[InlineData(0, 0, 1, 23, 456, TC.SPLITS, TC.SECONDS, "83.45")]    // a challenge time in the leaderboard
	[InlineData(0, 0, 0, 7, 50, TC.SPLITS, TC.SECONDS, "7.05")]
	[InlineData(1, 2, 3, 4, 0, TC.SECONDS, TC.DAYS, "1d 02:03:04")]
	[InlineData(0, 0, 2, 0, 0, TC.SECONDS, TC.MINS, "2:00")]
	public void FormatTimerWritesEveryComponentFromMaxToMin(int d, int h, int m, int s, int ms, TC min, TC max, string expected)
	{
		// The old text is replaced, not appended to.
		StringBuilder builder = new StringBuilder("old text");
		builder.FormatTimer(new TimeSpan(d, h, m, s, ms), min, max);
		Assert.Equal(expected, builder.ToString());
	}

	[Fact]
	public void FormatTimerShowsZeroOnceTheTimeHasPassed()
	{
		StringBuilder builder = new StringBuilder();
		// Minus 90 seconds shows as zero.
		builder.FormatTimer(TimeSpan.FromSeconds(-90), TC.SECONDS, TC.HOURS);
		Assert.Equal("0:00:00", builder.ToString());
	}

	[Theory]
	[InlineData(2, 5, 0, 0, "2d 05:00:00")]
	[InlineData(0, 5, 0, 0, "5:00:00")]
	[InlineData(0, 0, 4, 9, "4:09")]
	[InlineData(0, 0, 0, 0, "0")]
	public void EventTimerLeavesOutLeadingZeroComponents(int d, int h, int m, int s, string expected)
	{
		StringBuilder builder = new StringBuilder();
		builder.FormatTimerEvents(new TimeSpan(d, h, m, s), TC.SECONDS, TC.DAYS);
		Assert.Equal(expected, builder.ToString());
	}
}

using System;
using System.Globalization;
using System.Text;

public static class ExtensionsStringBuilder
{
    // smallest first: a timer writes every component from its max down to its min
    public enum TimerComponent
    {
        SPLITS,
        SECONDS,
        MINS,
        HOURS,
        DAYS
    }

    #region StringBuilder
    public static StringBuilder Clear(StringBuilder me)
    {
        me.Length = 0;
        return me;
    }

    public static StringBuilder AppendPositiveInt(this StringBuilder me, int value)
    {
        return me.Append(value);
    }

    // Replaces the text with the span as e.g. "1:02:03" (SECONDS..HOURS), "83.45" (SPLITS..SECONDS) or "2d 03:04:05"
    // (SECONDS..DAYS). The max component holds everything above it too (SECONDS..MINS of 2 hours is "120:00");
    // the ones below it are two digits. A span below zero reads as zero.
    public static void FormatTimer(this StringBuilder me, TimeSpan span, TimerComponent min, TimerComponent max)
    {
        me.Length = 0;
        if (span.Ticks < 0)
        {
            span = TimeSpan.Zero;
        }

        for (TimerComponent component = max; component >= min; component--)
        {
            long value = GetTimerValue(span, component, component == max);
            if (component != max)
            {
                me.Append(component == TimerComponent.SPLITS ? '.' : (component == TimerComponent.HOURS && max == TimerComponent.DAYS) ? ' ' : ':');
                if (value < 10)
                {
                    me.Append('0');
                }
            }
            me.Append(value);
            if (component == TimerComponent.DAYS)
            {
                me.Append('d');
            }
        }
    }

    // As FormatTimer, but the leading components that are zero are left out (an event ending in 5 hours reads "5:00:00",
    // not "0d 05:00:00"); min is always written.
    public static void FormatTimerEvents(this StringBuilder me, TimeSpan span, TimerComponent min, TimerComponent max)
    {
        while (max > min && GetTimerValue(span, max, true) == 0)
        {
            max--;
        }
        me.FormatTimer(span, min, max);
    }

    static long GetTimerValue(TimeSpan span, TimerComponent component, bool whole)
    {
        switch (component)
        {
            case TimerComponent.DAYS:
                return span.Days;
            case TimerComponent.HOURS:
                return whole ? (long)span.TotalHours : span.Hours;
            case TimerComponent.MINS:
                return whole ? (long)span.TotalMinutes : span.Minutes;
            case TimerComponent.SECONDS:
                return whole ? (long)span.TotalSeconds : span.Seconds;
            default:
                return whole ? span.Ticks / (TimeSpan.TicksPerMillisecond * 10) : span.Milliseconds / 10;
        }
    }
    #endregion

    #region String
    public static bool IsNullOrEmpty(this string me)
    {
        return string.IsNullOrEmpty(me);
    }

    public static bool NotNullOrEmpty(this string me)
    {
        return !string.IsNullOrEmpty(me);
    }

    public static bool ComparePrefix(this string me, string prefix)
    {
        return me != null && me.StartsWith(prefix, StringComparison.Ordinal);
    }

    public static bool CompareCaseInsensitive(this string me, string other)
    {
        return string.Equals(me, other, StringComparison.OrdinalIgnoreCase);
    }

    // "MAGIC ORB" and "magic orb" both read "Magic Orb"
    public static string ToTitleCase(this string me)
    {
        return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(me.ToLowerInvariant());
    }
    #endregion
}

/*
 * Standalone integer helpers for sign, parity, clamping and wrapping into a range, plus a ranking
 * test on long scores; none keeps any state.
 */
using UnityEngine;

public static class ExtensionsInt
{
    public static int Abs(this int me)
    {
        return (me < 0) ? -me : me;
    }

    public static int Sign(this int me)
    {
        return System.Math.Sign(me);
    }

    public static bool IsOdd(this int me)
    {
        return (me & 1) != 0;
    }

    public static int Clamp(this int me, int min, int max)
    {
        return Mathf.Clamp(me, min, max);
    }

    public static int ClampToFloor(this int me, int floor)
    {
        return (me < floor) ? floor : me;
    }

    public static int ClampToCeiling(this int me, int ceiling)
    {
        return (me > ceiling) ? ceiling : me;
    }

    // into [min, max)
    public static int Wrap(this int me, int min, int max)
    {
        // max must be above min: a zero range makes the % below throw DivideByZeroException.
        int range = max - min;
        // C#'s % keeps the dividend's sign, so a value below min leaves a negative remainder that
        // the next step lifts: Wrap(-1, 0, 4) gives -1 % 4 = -1, then 3.
        int offset = (me - min) % range;
        if (offset < 0)
        {
            offset += range;
        }
        return min + offset;
    }

    // true when me ranks ahead of other on a board sorted by type
    public static bool Comparison(this long me, long other, ComparisonType type)
    {
        switch (type)
        {
            case ComparisonType.LESS:
                return me < other;
            // Any type other than LESS ranks the higher value ahead.
            default:
                return me > other;
        }
    }
}

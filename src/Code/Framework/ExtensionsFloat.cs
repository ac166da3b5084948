using UnityEngine;

public static class ExtensionsFloat
{
    public static float Abs(this float me)
    {
        return Mathf.Abs(me);
    }

    // -1, 0 or 1 (0 stays 0, so a speed at rest is not pushed either way)
    public static float Sign(this float me)
    {
        return System.Math.Sign(me);
    }

    public static float Clamp(this float me, float min, float max)
    {
        return Mathf.Clamp(me, min, max);
    }

    public static float ClampToFloor(this float me, float floor)
    {
        return (me < floor) ? floor : me;
    }

    public static float ClampToCeiling(this float me, float ceiling)
    {
        return (me > ceiling) ? ceiling : me;
    }

    // into [min, max)
    public static float Wrap(this float me, float min, float max)
    {
        float range = max - min;
        float offset = (me - min) % range;
        if (offset < 0f)
        {
            offset += range;
        }
        return min + offset;
    }

    public static float Lerp(this float me, float target, float amount)
    {
        return Mathf.Lerp(me, target, amount);
    }

    public static int RoundToClosestInt(this float me)
    {
        return Mathf.RoundToInt(me);
    }

    // truncates, but a value stored as 2.9999 still counts as 3
    public static int ToIntIgnoreError(this float me)
    {
        const float ERROR = 0.001f;
        return (int)(me + ((me < 0f) ? -ERROR : ERROR));
    }

    public static float ToRadians(this float degrees)
    {
        return degrees * UtilAngles.DEG_TO_RAD;
    }

    public static Vector2 DegreesToVector(this float degrees)
    {
        return UtilAngles.AngleVector(degrees);
    }

    public static float DegreesLerpToward(this float me, float target, float amount)
    {
        return Mathf.LerpAngle(me, target, amount);
    }

    // the signed turn in degrees from this angle to the target, the short way round (-180..180]
    public static float DegreesShortestArcTo(this float me, float target)
    {
        return Mathf.DeltaAngle(me, target);
    }

    // turns by at most maxDelta degrees, the short way round
    public static float DegreesTurnToward(this float me, float target, float maxDelta)
    {
        return me + Mathf.Clamp(Mathf.DeltaAngle(me, target), -maxDelta, maxDelta);
    }
}

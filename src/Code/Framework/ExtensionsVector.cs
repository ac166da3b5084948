/*
 * Extension helpers on Unity vectors. They convert between Vector2 and Vector3, turn a direction
 * into an angle, and forward dot, lerp and length clamping to Unity's own methods so the vector
 * can call them directly.
 */
using UnityEngine;

public static class ExtensionsVector
{
    public static Vector2 ToVector2(this Vector3 me)
    {
        return new Vector2(me.x, me.y);
    }

    public static Vector3 ToVector3(this Vector2 me)
    {
        // The new z is always 0, so a round trip through ToVector2 drops any depth.
        return new Vector3(me.x, me.y, 0f);
    }

    public static float ToDegrees(this Vector2 me)
    {
        return Mathf.Atan2(me.y, me.x) * UtilAngles.RAD_TO_DEG;
    }

    /// <summary>
    /// z is ignored, so this is the angle of the vector's projection onto the xy plane.
    /// </summary>
    public static float ToDegrees2D(this Vector3 me)
    {
        return Mathf.Atan2(me.y, me.x) * UtilAngles.RAD_TO_DEG;
    }

    public static float Dot(this Vector2 me, Vector2 other)
    {
        return Vector2.Dot(me, other);
    }

    // an HSV colour (x hue, y saturation, z value, each 0..1) with the opposite hue
    public static Vector3 GetContrastingHSV(this Vector3 me)
    {
        // Mathf.Repeat wraps the shifted hue back into 0..1, so a hue of 0.7 becomes 0.2.
        return new Vector3(Mathf.Repeat(me.x + 0.5f, 1f), me.y, me.z);
    }

    public static Vector2 Lerp(this Vector2 me, Vector2 target, float amount)
    {
        return Vector2.Lerp(me, target, amount);
    }

    public static Vector2 Clamp(this Vector2 me, float maxLength)
    {
        return Vector2.ClampMagnitude(me, maxLength);
    }
}

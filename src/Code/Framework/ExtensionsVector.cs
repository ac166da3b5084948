using UnityEngine;

public static class ExtensionsVector
{
    public static Vector2 ToVector2(this Vector3 me)
    {
        return new Vector2(me.x, me.y);
    }

    public static Vector3 ToVector3(this Vector2 me)
    {
        return new Vector3(me.x, me.y, 0f);
    }

    public static float ToDegrees(this Vector2 me)
    {
        return Mathf.Atan2(me.y, me.x) * UtilAngles.RAD_TO_DEG;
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

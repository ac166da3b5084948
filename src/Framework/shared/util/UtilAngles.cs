/*
 * Angle helpers: radian/degree conversion factors and unit vectors (cos, sin) measured
 * counterclockwise from the +x axis, taking the angle in degrees or in radians.
 */
using UnityEngine;

public static class UtilAngles
{
    public const float RAD_TO_DEG = 180f / Mathf.PI;
    public const float DEG_TO_RAD = Mathf.PI / 180f;

    public static Vector2 AngleVector(float angleDegrees)
    {
        angleDegrees *= DEG_TO_RAD;
        return new Vector2(Mathf.Cos(angleDegrees), Mathf.Sin(angleDegrees));
    }

    public static Vector2 AngleRadiansVector(float angleRadians)
    {
        return new Vector2(Mathf.Cos(angleRadians), Mathf.Sin(angleRadians));
    }
}

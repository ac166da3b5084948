/*
 * Computes offsets that move a box or a point back inside another box, axis by axis; a zero
 * component means that axis needs no move.
 */
using UnityEngine;

public static class ExtensionsBounds
{
    public static Vector3 GetClampingVector(this Bounds me, Bounds other)
    {
        Vector3 clampVector = Vector3.zero;

        Bounds newBounds = other;
        newBounds.Encapsulate(me);

        // Encapsulating only grows the box, so one term is zero or negative and the other zero or
        // positive; e.g. other x 0..10 and me 12..14 give 0 + 4, returned as -4, which moves me to
        // 8..10.
        clampVector.x = (newBounds.min.x - other.min.x) + (newBounds.max.x - other.max.x);
        clampVector.y = (newBounds.min.y - other.min.y) + (newBounds.max.y - other.max.y);
        clampVector.z = (newBounds.min.z - other.min.z) + (newBounds.max.z - other.max.z);

        return -clampVector;
    }

    public static Vector3 GetClampingVector(this Bounds me, Vector3 other)
    {
        Vector3 clampVector = Vector3.zero;

        if (other.x < me.min.x)
        {
            clampVector.x = me.min.x - other.x;
        }
        else if (other.x > me.max.x)
        {
            clampVector.x = me.max.x - other.x;
        }

        if (other.y < me.min.y)
        {
            clampVector.y = me.min.y - other.y;

        }
        else if (other.y > me.max.y)
        {
            clampVector.y = me.max.y - other.y;
        }

        if (other.z < me.min.z)
        {
            clampVector.z = me.min.z - other.z;
        }
        else if (other.z > me.max.z)
        {
            clampVector.z = me.max.z - other.z;
        }

        return clampVector;
    }
}

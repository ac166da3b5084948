/*
 * Static helpers for arrays: swapping and random picks for arrays of Unity objects, plus index
 * checks that test, clamp or wrap an index against the array length.
 */
using System;
using UnityEngine;

public static class ExtensionsArray
{
    public static void Swap<T>(T[] array, int index0, int index1)
        where T : UnityEngine.Object
    {
        T temp = array[index0];
        array[index0] = array[index1];
        array[index1] = temp;
    }

    public static T GetRandom<T>(T[] array)
        where T : UnityEngine.Object
    {
        // Random.Range with int arguments excludes the upper bound, so the index falls in
        // 0..Length-1.
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    public static bool InRange(this Array array, int index0)
    {
        return ((index0 < array.Length) && (index0 >= 0));
    }

    public static bool NotNullOrEmpty(this Array array)
    {
        return (( array != null) && (array.Length > 0));
    }

    public static int ClampRange(this Array array, int index)
    {
        if (index < 0)
        {
            index = 0;
        }
        else if (index >= array.Length)
        {
            index = array.Length - 1;
        }

        return index;
    }
    public static int WrapRange(this Array array, int index)
    {
        // Adds or subtracts Length until the index is in range, e.g. with length 4, -5 becomes 3
        // and 9 becomes 1.
        for(; index<0;index+= array.Length)
        {
        }
        for (; index >= array.Length; index -= array.Length)
        {
        }

        return index;
    }
}

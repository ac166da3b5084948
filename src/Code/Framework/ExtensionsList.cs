/*
 * List counterparts of the array helpers: swapping, range checks, clamping an index to the ends,
 * and picking a random element.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public static class ExtensionsList
{
    public static void Swap<T>(List<T> array, int index0, int index1)
       where T : UnityEngine.Object
    {
        T temp = array[index0];
        array[index0] = array[index1];
        array[index1] = temp;
    }

    public static bool InRange<T>(this List<T> array, int index0)
    {
        return ((index0 < array.Count) && (index0 >= 0));
    }

    public static int ClampRange<T>(this List<T> array, int index)
    {
        if (index < 0)
        {
            index = 0;
        }
        else if (index >= array.Count)
        {
            // E.g. with 3 items, -2 becomes 0 and 7 becomes 2; an empty list yields -1 for any
            // index of zero or more.
            index = array.Count - 1;
        }

        return index;
    }
    public static T PickRandom<T>(this List<T> array)
    {
        // An empty list yields default(T), which is null for reference types, instead of throwing.
        if (array.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, array.Count);
            return array[index];
        }

        return default(T);
    }
}

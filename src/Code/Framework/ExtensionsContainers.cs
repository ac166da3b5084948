/*
 * Reverses a list or array in place by swapping mirrored pairs, so no second buffer is created.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
public static class ExtensionsContainers
{
    public static void Reverse_NoHeapAlloc<T>(this List<T> list)
    {
        // Only the first Count/2 indices swap: with 5 items, pairs (0,4) and (1,3) swap and index
        // 2 stays.
        for (int x = list.Count, i = 0; i < x / 2; i++)
        {

            var temp = list[i];
            list[i] = list[x - i - 1];
            list[x - i - 1] = temp;
        }
    }

    public static void Reverse_NoHeapAlloc<T>(this T[] list)
    {
        for (int x = list.Length, i = 0; i < x / 2; i++)
        {

            var temp = list[i];
            list[i] = list[x - i - 1];
            list[x - i - 1] = temp;
        }
    }
}

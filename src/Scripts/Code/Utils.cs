using System;
using System.Collections.Generic;

public static class Utils
{
    const long LOW_MEMORY_MB = 1536;
    static readonly DateTime JS_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    #region Time
    // the server's times are JavaScript's: milliseconds since 1970 UTC
    public static DateTime GetDateTimeFromJSMillis(long millis)
    {
        return JS_EPOCH.AddMilliseconds(millis);
    }

    public static long GetJSMillisFromDateTime(DateTime time)
    {
        return (long)(time.ToUniversalTime() - JS_EPOCH).TotalMilliseconds;
    }
    #endregion

    #region Random order
    // fills the array with 0..Length-1 in a random order
    public static void RandomIndices(ref int[] indices)
    {
        for (int i = 0; i < indices.Length; i++)
        {
            indices[i] = i;
        }
        ShuffleArray(ref indices);
    }

    public static void ShuffleArray<T>(ref T[] array)
    {
        Shuffle(array);
    }

    public static void ShuffleList<T>(ref List<T> list)
    {
        Shuffle(list);
    }

    static void Shuffle<T>(IList<T> items)
    {
        for (int i = items.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = items[i];
            items[i] = items[j];
            items[j] = temp;
        }
    }
    #endregion

    // the same number for the same text on every device and run (string.GetHashCode differs per run); may be negative
    public static int StringToHash(string text)
    {
        unchecked
        {
            uint hash = 2166136261U;
            for (int i = 0; i < text.Length; i++)
            {
                hash = (hash ^ text[i]) * 16777619U;
            }
            return (int)hash;
        }
    }

    public static bool IsLowMemoryDevice()
    {
        return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024) < LOW_MEMORY_MB;
    }
}

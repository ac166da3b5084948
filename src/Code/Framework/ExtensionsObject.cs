using UnityEngine;

public static class ExtensionsObject
{
    // Unity objects count as null once destroyed, like their == null
    public static bool NotNull<T>(this T me)
    {
        if (me is UnityEngine.Object unityObject)
        {
            return unityObject != null;
        }
        return me != null;
    }

    public static bool IsNull<T>(this T me)
    {
        return !me.NotNull();
    }
}

/*
 * Component lookups that tolerate a null or destroyed GameObject, returning the type's default
 * (null for classes) instead.
 */
using UnityEngine;

public static class ExtensionsGameObject
{
    public static T GetComponentSafe<T>(this GameObject me)
    {
        return me.NotNull() ? me.GetComponent<T>() : default(T);
    }

    public static T GetComponentInChildrenSafe<T>(this GameObject me)
    {
        return me.NotNull() ? me.GetComponentInChildren<T>() : default(T);
    }
}

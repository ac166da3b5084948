/*
 * Tells whether an entity reference is set and its entity spawned, or the reverse.
 */
using UnityEngine;

public static class EntityExtensions
{
    public static bool NotNullOrDespawned(this EntityBase me)
    {
        return me.NotNull() && me.IsSpawned;
    }

    public static bool IsNullOrDespawned(this EntityBase me)
    {
        return !me.NotNullOrDespawned();
    }
}

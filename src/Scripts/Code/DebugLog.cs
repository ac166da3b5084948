/*
 * Logs an error naming an entity id that matched no registered entity or template.
 */
using UnityEngine;

public static class DebugLog
{
    public static void LogMissingEntity(string entityId)
    {
        Debug.LogError("EntityManager: no entity or template registered as \"" + entityId + "\"");
    }
}

using UnityEngine;

/// <summary>
/// The settings asset of ProtoNet, the studio's earlier leaderboard backend. Game still holds one, but the game no
/// longer starts ProtoNet (its services are Google Play Games and PlayFab), so nothing reads it.
/// </summary>
public class ProtoNetSettings : ScriptableObject
{
}

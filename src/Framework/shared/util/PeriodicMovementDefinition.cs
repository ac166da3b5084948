using UnityEngine;


/// <summary>
/// For defining periodic movement to be applied to an object.
/// </summary>
[CreateAssetMenu(fileName = "PeriodicMovement", menuName = "Torlavan/PeriodicMovementDefinition", order = 1)]
public class PeriodicMovementDefinition : ScriptableObject
{
    /// <summary>
    /// Asset wrapper so one PeriodicMovement setup can be shared across objects.
    /// </summary>
    [SerializeField]
    PeriodicMovement m_movement;

    public PeriodicMovement Movement => m_movement;
}

/*
 * Abstract component whose Spawn takes a world position and returns a bool.
 */
using UnityEngine;
public abstract class SpawnWaveBase : MonoBehaviour
{
    public abstract bool Spawn(Vector3 pos);
}

/*
 * Abstract component that hands out spawn waves through GetWave.
 */
using UnityEngine;
public abstract class SpawnControllerBase : MonoBehaviour
{
    private void Start() { }

    private void Update() { }

    public abstract SpawnWaveBase GetWave();
}

/*
 * Concrete spawn wave configured with an inspector-set array of enemy strings.
 */
using UnityEngine;

public class SpawnWaveGeneral : SpawnWaveBase
{
    public string[] m_enemies;

    private void Start() { }

    private void Update() { }

    public override bool Spawn(Vector3 pos)
    {
        for (int i = 0; i < m_enemies.Length; i++)
        {
        }
        return true;
    }
}

/*
 * Releases spawn waves on a randomized timer. Update adds frame time, and GetWave returns a wave
 * only once the timer passes the current interval times the factor set by SetIntevalMod. Each
 * release resets the timer and draws a new interval. The start waves are handed out in array order
 * first, and after that waves are picked from the main list through a RegrowthSelector.
 */
using System;
using UnityEngine;
public class SpawnControllerGeneral : SpawnControllerBase
{
    [SerializeField]
    private SpawnWaveGeneral[] m_startWaves;
    private int m_startSequence;

    [SerializeField]
    private SpawnWaveGeneral[] m_waves;
    [SerializeField]
    private float m_baseSpawnInterval = 4f, m_baseSpawnIntervalRand;
    private float m_spawnInterval, m_spawnIntervalMod = 1, m_spawnIntervalTimer;

    private RegrowthSelector<int> m_selector;

    private void Awake()
    {
        throw new System.NotImplementedException("need to reado the RegrowthSelector below");
    }

    private void Update() => m_spawnIntervalTimer += Time.deltaTime;

    /// <summary>
    /// The interval starts at 0, so the first wave is ready as soon as any frame time has been
    /// added.
    /// </summary>
    public bool IsWaveReady() => m_spawnIntervalTimer > m_spawnInterval * m_spawnIntervalMod;

    public override SpawnWaveBase GetWave()
    {
        if (IsWaveReady())
        {
            m_spawnIntervalTimer = 0;
            // The extra random spread is a fraction of the base interval. For example, base 4 with
            // rand 0.5 gives an interval between 4 and 6 seconds.
            m_spawnInterval = UnityEngine.Random.Range(m_baseSpawnInterval, m_baseSpawnInterval + (m_baseSpawnIntervalRand * m_baseSpawnInterval));
            if (m_startWaves != null && m_startSequence < m_startWaves.Length)
            {
                var ret = m_startWaves[m_startSequence];
                m_startSequence++;
                return ret;
            }

            m_selector.Update();
            return m_waves[m_selector.Select()];
        }
        return null;
    }

    public void SetIntevalMod(float rampMod) => m_spawnIntervalMod = rampMod;
}

/*
 * Pooled entity that drives a ParticleSystem. The component is cached once at allocation, every
 * spawn restarts it, and Update returns the entity to its pool once the system is finished, while
 * automatic despawn is on. DelayedDespawn schedules the same return through LeanTween.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class EntityParticle : EntityBase
{
    private ParticleSystem m_particle;
    private float m_lifeTime;
    [SerializeField]
    private bool m_despawnAutomatically = true;

    public ParticleSystem Particle
    {
        set { m_particle = value; }
        get { return m_particle; }
    }

    public override void OnAllocate()
    {
        m_particle = GetComponent<ParticleSystem>();
    }

    public override bool Init(GameObject template, Vector3 pos, Quaternion rot)
    {
        bool ret = base.Init(template, pos, rot);
        // Stopping first makes a reused instance start over from the beginning; true also plays
        // child systems.
        m_particle.Stop();
        m_particle.Play(true);
        m_lifeTime = 0f;
        return ret;
    }

    private void Update()
    {
        m_lifeTime += Time.deltaTime;

        if (m_despawnAutomatically && !m_particle.IsAlive())
        {
            Despawn();
        }
    }

    internal void SetAutoDespawn()
    {
        m_despawnAutomatically = true;
    }

    public void DelayedDespawn(float delay)
    {
        LeanTween.delayedCall(delay, OnDelayedDespawn);
    }
    public void OnDelayedDespawn()
    {
        // The IsSpawned check stops a delay that ends after the entity has already despawned from
        // logging a double-despawn error.
        if (IsSpawned)
        {
            Despawn();
        }
    }

}

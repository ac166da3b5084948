/*
 * Exposes an inspector-set array of particle systems through a read-only property.
 */
using UnityEngine;


public class CustomParticleRecolour : MonoBehaviour
{
    public UnityEngine.ParticleSystem[] ParticlesToRecolor => m_particlesToRecolor;
    [SerializeField]
    ParticleSystem[] m_particlesToRecolor = null;
}

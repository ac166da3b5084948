/*
 * Tuning read by ObstacleLauncher: turret turn speed, phase lengths and shot spacing in seconds,
 * and the projectile template spawned.
 */
using UnityEngine;

public class ObstacleLauncherTemplate : EntityTemplateBase
{
	[SerializeField] public float m_trackingSpeed = 0;
	[SerializeField] public float m_warmupTime = 1f;
	[SerializeField] public float m_firingTime = 1f;
	public LevelProjectileTemplate m_projectile = null;
	[SerializeField] public float m_firingInterval = 2f;
	[SerializeField] public float m_cooldownTime = 1f;
	public float m_lockOnTime = 0.1f;
}

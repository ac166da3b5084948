/*
 * Picks one random visual variant on init and drives sound from motion. Each frame it derives
 * velocity from the change in position. It plays an impact when a velocity component changes sign
 * hard enough. It also scales a looping sound's volume and pitch by speed. The loop starts in Init
 * and stops on despawn.
 */
using UnityEngine;

using DarkTonic.MasterAudio;

/// <summary>
/// An immobile and unkillable spinner, with trail
/// </summary>
public class ObstacleSaw : LevelEntity
{
	[SerializeField] string m_impactSound;
	[SerializeField] string m_loopingSound;
	[SerializeField] string m_soundDeath = "gameKillSaw";
	[SerializeField] UnityEngine.GameObject[] m_variations;

	// For sound management.
	Vector2 m_position;
	Vector2 m_previousPosition;
	Vector2 m_velocity;
	Vector2 m_previousVelocity;
	PlaySoundResult m_loop;

	// Base overrides.
	//---------------------------------------------------------------------------------------------

	/// <summary>
	/// Initialises the saw.
	/// </summary>
	public override bool Init(
		GameObject template,
		Vector3 pos,
		Quaternion rot)
	{
		base.Init(template, pos, rot);

		if(m_variations.NotNull() && m_variations.Length > 0)
		{
			int index = UnityEngine.Random.Range(0, m_variations.Length);
			for(int ctr = 0; ctr < m_variations.Length; ++ctr)
			{
				// Only the chosen variant stays active; integer Range excludes the upper bound.
				m_variations[ctr].SetActive(ctr == index);
			}
		}

		// Sound management.
		m_position = this.transform.position;
		m_previousPosition = m_position;
		m_velocity = new Vector2(0.0f, 0.0f);
		m_previousVelocity = m_velocity;

		// Stops any earlier loop so a reinitialised saw does not play two.
		if(m_loop != null)
			m_loop.ActingVariation.Stop(false, false);
		m_loop = Sound.PlayAndRemember(m_loopingSound, volumePercentage: 1.0f);

		return true;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{
		UpdateLevelEntity();
		UpdateSounds();
	}

	public void OnTriggerEnter2D(Collider2D collider)
	{
		if(collider.CompareTag("Player"))
			Sound.Play(m_soundDeath);
	}

	void UpdateSounds()
	{
		m_previousPosition = m_position;
		m_previousVelocity = m_velocity;

		m_position = this.transform.position;
		// Displacement per frame, not per second.
		m_velocity = m_position - m_previousPosition;
		float volume = Game.Instance.GetVolumeFalloff(m_position.y);

		// Play an impact sound *whenever* the saw changes direction.
		if(	Mathf.Sign(m_velocity.x) != Mathf.Sign(m_previousVelocity.x) ||
			Mathf.Sign(m_velocity.y) != Mathf.Sign(m_previousVelocity.y) )
		{
			Vector2 delta = (m_previousVelocity - m_velocity);
			float magnitudeDelta = delta.sqrMagnitude;
			// A squared change of 0.1 plays at min(0.35, 1) = 0.35 times the height falloff.
			if(magnitudeDelta > 0.002f)
			{
				float impactSoundVolume = Mathf.Min(magnitudeDelta + 0.25f, 1.0f) * volume;
				Sound.Play(m_impactSound, volumePercentage: impactSoundVolume);
			}
		}

		// A squared speed of 0.1 gives 0.3, clamped up to 0.5, so the loop stays at least half
		// volume before falloff; pitch rises from 0.9 and caps at 1.1 once squared speed reaches
		// 0.2.
		float sqrMagnitude = m_velocity.sqrMagnitude;
		// Direct volume and pitch adjustment of the loop.
		if(m_loop != null)
		{
			// Adjust the volume.
			m_loop.ActingVariation.AdjustVolume(Mathf.Clamp(sqrMagnitude * 3.0f, 0.5f, 1.0f) * volume);

			// Adjust the pitch.
			m_loop.ActingVariation.VarAudio.pitch = Mathf.Clamp((sqrMagnitude * 1.0f) + 0.9f, 0.9f, 1.1f);
		}
	}

	public override void OnRevive()
	{
		Despawn();
	}

	public override void OnDespawn()
	{
		base.OnDespawn();

		if(m_loop != null)
		{
			m_loop.ActingVariation.Stop(false, false);
			m_loop = null;
		}
	}
}

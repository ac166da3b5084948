/*
 * Plays the head start particles and a looping burn sound while the head start bonus is both owned
 * and active. The m_effectOn flag makes repeated start or stop calls do nothing.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class LevelHeadStartEffect : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem m_particles;

	private bool m_effectOn;

	private SoundGroupVariation m_burnLoopSound;

	public void StartEffect()
	{
		if (!m_effectOn && Game.Inventory.GetBonusCount(GameBonus.HEAD_START) > 0 && Game.Inventory.IsBonusActive(GameBonus.HEAD_START))
		{
			m_particles.Play();
			Sound.Play("headStartOn");
			// Only one loop sound is kept, and it plays at volume 0.4.
			if (m_burnLoopSound == null)
			{
				PlaySoundResult playSoundResult = Sound.PlayAndRemember(SoundDefines.HEAD_START_BURN);
				if (playSoundResult.NotNull())
				{
					m_burnLoopSound = playSoundResult.ActingVariation;
					m_burnLoopSound.VarAudio.volume = 0.4f;
				}
			}
			m_effectOn = true;
		}
	}

	public void StopEffect()
	{
		if (m_effectOn)
		{
			m_particles.Stop();
			if (m_burnLoopSound != null)
			{
				m_burnLoopSound.Stop();
				m_burnLoopSound = null;
			}
			m_effectOn = false;
		}
	}

	public void StopEffectImmediately()
	{
		StopEffect();
		// Stop only halts emission, and Clear then removes particles already emitted.
		m_particles.Clear();
	}

	private void Update()
	{
	}
}

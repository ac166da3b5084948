/*
 * Drives a particle system from the CharacterBase it is parented under, once per frame. The
 * character is found lazily once this object has a parent, and it is cleared on disable so a
 * re-enabled instance finds it again. The Visibility mode decides whether the start colour's alpha
 * fades or emission is toggled while the character reports IsAttached. Start rotation then follows
 * either the character's velocity direction or its transform. Emission can also scale with speed,
 * relative to the rate that Awake records.
 */
using UnityEngine;

public class ParticleInheritRotation : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem m_particle;
	[SerializeField]
	private bool m_inheritRotation = true;
	[SerializeField]
	private bool m_trailStyle;
	[SerializeField]
	private float m_fadeInTime = 0.1f;
	[SerializeField]
	private float m_fadeOutTime = 0.25f;
	[SerializeField]
	private bool m_fadeTrailWithVelocity;
	[SerializeField]
	private ParticleInheritRotation.Visibility m_visibility;
	private float m_timer;
	private float m_originalEmissionRate;
	private CharacterBase m_character;

	private void Awake()
	{
		// The unscaled rate that the speed scaling in Update multiplies, so the scaling never
		// compounds from frame to frame.
		this.m_originalEmissionRate = this.m_particle.emissionRate;
	}

	private void OnEnable()
	{
		this.m_timer = 0f;
	}

	private void OnDisable()
	{
		this.m_character = null;
	}

	private void Update()
	{
		// The lookup waits for a parent. It resets the timer so a fade starts again from zero
		// alpha.
		if (this.m_character == null && base.transform.parent != null)
		{
			this.m_character = base.GetComponentInParent<CharacterBase>();
			this.m_timer = 0f;
		}
		if (ExtensionsObject.NotNull<ParticleSystem>(this.m_particle) && this.m_character != null)
		{
			if (this.m_visibility == ParticleInheritRotation.Visibility.FADE_ON_ATTACH)
			{
				if (this.m_character.IsAttached)
				{
					// m_timer works as alpha. It falls to 0 over m_fadeOutTime seconds and rises
					// to 1 over m_fadeInTime seconds. With a 0.1 s fade-in at 60 fps, each frame
					// adds about 0.167, so the particle is opaque after 6 frames.
					this.m_timer -= Time.deltaTime / this.m_fadeOutTime;
				}
				else
				{
					this.m_timer += Time.deltaTime / this.m_fadeInTime;
				}
				this.m_timer = ExtensionsFloat.Clamp(this.m_timer, 0f, 1f);
				this.m_particle.startColor = new Color(1f, 1f, 1f, this.m_timer);
			}
			if (this.m_visibility == ParticleInheritRotation.Visibility.STOP_ON_ATTACH)
			{
				if (this.m_character.IsAttached)
				{
					this.m_particle.enableEmission = false;
				}
				else
				{
					this.m_particle.enableEmission = true;
				}
			}
			if (this.m_trailStyle)
			{
				// The velocity direction is converted to degrees, then to radians, and negated to
				// give the particle start rotation.
				this.m_particle.startRotation = -ExtensionsFloat.ToRadians(this.m_character.GetRigidbodyVelocity().ToDegrees());
				if (this.m_inheritRotation)
				{
					this.m_particle.startRotation = -ExtensionsFloat.ToRadians(this.m_character.GetRigidbodyVelocity().ToDegrees());
				}
			}
			else if (this.m_inheritRotation)
			{
				this.m_particle.transform.rotation = this.m_character.transform.rotation;
				// Start rotation comes from this object's z euler angle after the particle has
				// copied the character's rotation.
				this.m_particle.startRotation = -ExtensionsFloat.ToRadians(base.transform.rotation.eulerAngles.z);
			}
			if (this.m_fadeTrailWithVelocity)
			{
				// The multiplier is squared speed over 1000, clamped to 0.2–1. Speed 20 gives
				// 400/1000, so 0.4 of the rate. Any speed above about 31.6 gives the full rate,
				// and slow or stationary characters keep 20%.
				this.m_particle.emissionRate = this.m_originalEmissionRate * Mathf.Clamp(this.m_character.Velocity.sqrMagnitude / 1000f, 0.2f, 1f);
			}
		}
	}

	private enum Visibility
	{
		ALWAYS_ON,
		FADE_ON_ATTACH,
		STOP_ON_ATTACH
	}
}

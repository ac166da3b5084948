using UnityEngine;

/// <summary>
/// Similar to crusher, moves between two points
/// </summary>
public class ObstacleSquasher : EntityTemplated<ObstacleSquasherTemplate>
{
	[SerializeField] string m_soundDeath = "gameNodeBeep";
	[SerializeField] Transform m_body = null;	//This is the part that gets destroyed/bounces on off the wall
	[SerializeField] ParticleSystem m_particles = null;

	private const string TEMPLATE_HOMING = "squasherHoming";

	private float m_ticker;
	private float m_targetOffset = 1f;
	private float m_targetVariation = 10f;
	private State m_state;

	private float m_homingStartDist;
	private float m_randomOffset = 0;

	private const float HOMING_SPEED = 10f;
	private const float HOMING_SWITCH_POSITION = 0.6f; // Of the period after which to switch to the homing state.

	public override bool InitTemplate()
	{
		m_ticker = 0;
		// Spawn angles between 90 and 270 face left, so the squasher is flipped on Y.
		if(SpawnRot > 90 && SpawnRot < 270)  //determines if turret should face left or right 
		{
			m_transform.SetLocalScaleY(-1);
		}
		m_body.GetComponent<SpriteRenderer>().sprite = Template.m_sprite;
		// Records the spawn height. Homing is allowed only while the squasher stays within
		// m_homingFollowDist of it.
		m_homingStartDist = m_spawnPos.y;
		m_state = State.NORMAL;

		// The boss flag is set here and cleared in OnDespawn; both checks must use the same
		// template id.
		if(Template.Id == TEMPLATE_HOMING)
		{
			Game.Level.SetBossInPlay(true);
		}

		return true;
	}

	public override void OnDespawn()
	{
		base.OnDespawn();

		if(Template.Id == TEMPLATE_HOMING)
		{
			Game.Level.SetBossInPlay(false);
		}
	}

	public override void SetMirrored(bool mirror)
	{
		base.SetMirrored(mirror);
		float spin = SpawnRot;
		if(mirror)
		{
			Vector2 newSpin = spin.DegreesToVector();
			newSpin.x *= -1;
			spin = newSpin.ToDegrees();
		}
		m_transform.SetLocalRotZ(spin);

		spin = spin.Wrap(0, 360);
		if(spin > 90 && spin < 270)  //determines if turret should face left or right 
		{
			m_transform.SetLocalScaleY(-1);
		}
		else
		{
			m_transform.SetLocalScaleY(1);
		}
	}

	protected override void SetSync(float syncOffset)
	{
		base.SetSync(syncOffset);
		// The sync offset sets the starting phase within the period.
		m_ticker = syncOffset;
	}

	public void Update()
	{
		//UPDATE TIMER

		if(m_state == State.NORMAL)  //if waiting for cooldown
		{
			float previousTicker = m_ticker;
			m_ticker += Time.deltaTime;

			if(m_ticker > Template.m_period)
			{
				// Subtracting keeps the leftover time, so squashes stay one period apart.
				m_ticker -= Template.m_period;
				
				// Add a screen shake effect...
				if (Game.State.IsPlaying && Game.Camera.InBoundsPadded2D(Position, 1.0f))
				{
					// Pass ShakeMovement as STEPPED to prevent extreme camera offsetting...
					Game.Camera.Shake.StartShake(0.06f, 0.04f, 0.5f, CameraShake.ShakeFade.LINEAR, CameraShake.ShakeMovement.STEPPED);
				}
				m_particles.Play();
				
				float volume = Game.Instance.GetVolumeFalloff(Position.y);
				if(volume > 0.1f)
					Sound.Play(Template.m_soundSquash, volumePercentage: volume);
			}
			
			// With a 2 second period, homing can start at 1.2 seconds. The previousTicker check
			// makes this trigger at most once per period.
			float switchTime = HOMING_SWITCH_POSITION * Template.m_period;
			const float maxActiveCoinHeight = 5; // A heuristical maximum height between a boss (squasher) and a coin assuming any coin above that will likely not be caught anyway.
			if(Template.IsHoming && m_ticker > switchTime && previousTicker <= switchTime && SFn.Abs(m_spawnPos.y - m_homingStartDist) < Template.m_homingFollowDist)
			{
				// Homes only when there is no finish height, or when the finish is less than 5
				// units above the squasher.
				if(Game.State.GetState<GameStateDailyChallenge>().FinishHeight == null ||
					Game.State.GetState<GameStateDailyChallenge>().FinishHeight - transform.position.y < maxActiveCoinHeight)
				{
					// The offset falls in [0, 10). At 3.4 seconds since level load it is 17 % 10 =
					// 7.
					m_randomOffset = (Time.timeSinceLevelLoad * 5f) % m_targetVariation;
					m_state = State.HOMING;
				}
			}
		}

		// Only the NORMAL state advances the ticker, so the animation holds its pose while homing.
		float amount = Template.m_anim.Evaluate(m_ticker / Template.m_period);

		if(Template.IsHoming && m_state == State.HOMING)
		{
			if(Game.Player.NotNull())
			{
				// Aims at the player's height plus the random offset plus 1.
				float distance = Game.Player.Position.y + m_randomOffset + m_targetOffset - m_spawnPos.y;
				float move = Template.m_homingSpeed * SFn.Sign(distance);
				move *= Time.deltaTime;
				// Moves at most the remaining distance. On arrival it snaps to the target and
				// returns to NORMAL.
				if(SFn.Abs(move) < SFn.Abs(distance))
				{
					m_spawnPos.y += move;
				}
				else
				{
					m_spawnPos.y += distance;
					m_state = State.NORMAL;
				}

				m_transform.SetAbsolutePos2D(m_spawnPos);
			}
			else
			{
				// No player to follow.
				m_state = State.NORMAL;
			}
		}
		else
		{
			// Associate with a "MoveOption".
			UpdateLevelEntity(LevelEntity.MoveOption.NORMAL, Template.IsHoming && SFn.Abs(m_spawnPos.y - m_homingStartDist) < Template.m_homingFollowDist);
		}
		if(m_body)  //set local x position
		{
			// Slides the body along local -X. An offset of 4 with a curve value of 0.5 puts it at
			// -2.
			m_body.SetLocalPosX(-Template.m_offset * amount);
		}
	}

	internal void OnPlayerKill()
	{
		Sound.Play(m_soundDeath);
	}

	public override void OnRevive()
	{
		Despawn();
	}

	/// <summary>
	/// States of the squasher
	/// </summary>
	public enum State
	{
		NORMAL,
		HOMING
	}
}

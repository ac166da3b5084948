/*
 * Drives a turret through a repeating idle, warmup, firing and cooldown cycle, spawning
 * projectiles parented to the level. FixedUpdate advances the timed state and optional player
 * tracking only while the launcher is vertically on screen and its sync delay has run out. Update
 * plays the warmup scale-up. SetMirrored sets the facing, which the animation code keeps through
 * the sign of the turret's Y scale.
 */
using UnityEngine;

/// <summary>
/// AI-driven missile launcher
/// </summary>
public class ObstacleLauncher : EntityTemplated<ObstacleLauncherTemplate>
{
	[SerializeField] Transform m_turret = null;

	[SerializeField] Transform m_base = null;
	[SerializeField] Transform m_firePosition = null;
	[SerializeField] ParticleSystem m_idleParticle = null;
	/// <summary>
	/// Captured once so warmup can shift the particle and ToFiring can put it back.
	/// </summary>
	private float m_idleParticleOriginalPosX;

	private float m_angle;
	private LauncherState m_state = new LauncherState();
	private float m_subStateTimer;
	/// <summary>
	/// Must drop below zero before the cycle runs, so even a zero offset skips one step.
	/// </summary>
	private float m_syncDelay;

	private const float SCALE_UP_TARGET = 1.2f;
	private const float LOCK_ANGLE = 5f;
	private const float FIRE_ANIM_TIME = 0.6f;

	void Awake()
	{
		m_idleParticleOriginalPosX = m_idleParticle.transform.localPosition.x;
	}

	public override bool InitTemplate()
	{
		m_angle = SpawnRot;
		m_turret.SetLocalRotZ(0);
		ToIdle();
		return true;
	}

	protected override void SetSync(float syncOffset)
	{
		base.SetSync(syncOffset);
		m_syncDelay = syncOffset;
	}

	public override void SetMirrored(bool mirror)
	{
		m_mirroring = mirror ? -1 : 1;
		m_angle = SpawnRot;
		if(mirror)
		{
			// Reflects across the vertical axis: 30 degrees gives (0.87, 0.5), negated x gives
			// (-0.87, 0.5), which is 150 degrees.
			Vector2 newAngle = m_angle.DegreesToVector();
			newAngle.x *= -1;
			m_angle = newAngle.ToDegrees();
		}
		m_transform.SetLocalRotZ(m_angle);
		m_base.SetAbsoluteRotZ(0);

		// Left-facing angles flip the turret's Y and the base's X scale.
		if(m_angle > 90 && m_angle < 270)  //determines if turret should face left or right 
		{
			m_turret.SetLocalScaleY(-1);
			m_base.SetLocalScaleX(-1);
		}
		else
		{
			m_turret.SetLocalScaleY(1);
			m_base.SetLocalScaleX(1);
		}
	}

	public void Update()
	{
		UpdateAnims();
		UpdateLevelEntity();
		m_base.SetAbsoluteRotZ(0);
	}

	private void UpdateAnims()
	{
		if(m_state.State == State.WARMUP)
		{
			//Scale up from 1 to 1.2
			float scale = LeanTween.EvaluateTween(LeanTweenType.easeInOutSine, 1f, SCALE_UP_TARGET, m_state.GetTimeScaled(Template.m_warmupTime));
			// Keeps the mirror sign: midway through warmup the eased scale is 1.1, so a flipped
			// turret gets Y scale -1.1 and the particle moves 0.2 units left.
			float flipY = Mathf.Sign(m_turret.localScale.y);
			m_turret.SetLocalScale(scale);
			m_turret.SetLocalScaleY(scale * flipY);
			m_idleParticle.transform.SetLocalPosX(m_idleParticleOriginalPosX - (scale - 1) * 2f);
		}
	}

	void FixedUpdate()
	{
		if(IsOnScreenVertical())
		{
			if(m_syncDelay < 0)
			{
				m_state.Update();

				// With zero tracking speed the turret keeps the zero local rotation set in
				// InitTemplate.
				if(Game.Player.NotNull() && Template.m_trackingSpeed > 0)
				{
					TrackPlayer();
				}

				switch(m_state.State)
				{
					case State.WARMUP:
						if(m_state.IsFinished(Template.m_warmupTime))
						{
							ToFiring();
						}
						break;
					case State.FIRING:
						// A zero firing time still leaves the one shot that ToFiring fires on
						// entry.
						if(Template.m_firingTime == 0 || m_state.IsFinished(Template.m_firingTime))
						{
							m_state.State = State.COOLDOWN;
						}else
						{
							Firing();
						}
						break;
					case State.COOLDOWN:
						if(m_state.IsFinished(Template.m_cooldownTime))
						{
							ToIdle();
						}
						break;
					case State.IDLE:
						if(IsOnScreenVertical())
						{
							m_state.State = State.WARMUP;
						}
						break;
				}
			}else
			{
				m_syncDelay -= Time.deltaTime;
			}
		}
	}

	private void TrackPlayer()
	{
		Vector2 direction = Game.Player.Position - Position;
		float targetAngle = direction.ToDegrees();

		m_angle = m_angle.DegreesTurnToward(targetAngle, Template.m_trackingSpeed * Time.deltaTime);
		m_turret.SetAbsoluteRotZ(m_angle);
	}

	private void ToIdle()
	{
		m_state.State = State.IDLE;
	}

	private void ToFiring()
	{
		m_state.State = State.FIRING;
		// Priming the timer to a full interval makes the Firing call below shoot at once.
		m_subStateTimer = Template.m_firingInterval;
		LeanTween.scale(m_turret.gameObject, new Vector3(1f, Mathf.Sign(m_turret.localScale.y), 1f), FIRE_ANIM_TIME).setEase(LeanTweenType.easeOutElastic);
		if(m_idleParticle)
			m_idleParticle.transform.SetLocalPosX(m_idleParticleOriginalPosX);
		Firing();
	}

	private void Firing()
	{
		// Fires once per whole interval and keeps the remainder: with a 2 s interval, 2.02 fires
		// and leaves 0.02, so the default 1 s firing time gives one shot per cycle.
		m_subStateTimer += Time.deltaTime;

		if(m_subStateTimer >= Template.m_firingInterval)
		{
			m_subStateTimer -= Template.m_firingInterval;

			EntityBase rocket = Game.Entities.Spawn("projectile", Template.m_projectile.Id, m_firePosition.position, m_firePosition.rotation);
			if (rocket)
			{
				rocket.Transform.SetParent(Game.Level.LevelEntityContainer);	// Fire rockets from the level.
			}
		}
	}

	public override void OnRevive()
	{
		Despawn();
	}

	//--------------------------------------------------
	// Substates
	//--------------------------------------------------
	public class LauncherState : StateTimed
	{
		/// <summary>
		/// Exposes the base class's integer state as the State enum, writing through SetState.
		/// </summary>
		public State State
		{
			get => (State) m_state;
			set => SetState((int)value);
		}
	}

	public enum State
	{
		IDLE,
		WARMUP,
		FIRING,
		COOLDOWN
	}
}

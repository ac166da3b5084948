/*
 * Runs a prize wheel with eight grab nodes spaced around it, each tied to a coin prize.
 * InitTemplate spawns the nodes, randomises the start angle, direction and top speed, lays out the
 * prizes and registers with Game.Level. StartSpin then moves from IDLE through a half-second eased
 * SPIN_UP to a steady SPINNING. When the player grabs a node, OnPlayerAttached records its index
 * as the prize, retracts the other nodes and switches to ATTACHED, where the player's position
 * pushes the wheel and drag slows it. FixedUpdate drives UpdateNodes until GivePrizeEffects sets
 * m_prizeGiven, which freezes the wheel; OnDespawn releases the nodes and sounds.
 */
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using UnityEngine;

public class LevelPrizeSpinner : EntityTemplated<LevelPrizeSpinnerTemplate>
{
	/// <summary>
	/// Indexed by SpinnerPrizeTypes value; a prize whose value is past the end of the array gets no
	/// sprite.
	/// </summary>
	[HeavyDutyInspector.Comment("5 coin , 10 coin , 15 coin,none")]
	[SerializeField]
	private Sprite[] m_prizeSprites;

	[SerializeField]private float m_speed = 180f; // in 1/s
	[SerializeField]private float m_speedRange = 40;
	[SerializeField]private float m_radius = 3;

	[SerializeField]private float m_playerForce = 10; // m/s per normalized direction change

	// Drag = DragCoefficient * Velocity * Dt + DragLinear * Dt
	[SerializeField]private float m_dragCoefficient = 0.001f; // Nm/s
	[SerializeField]private float m_dragLinear = 1; // Nm/s

	[SerializeField]private string m_nodeType;
	[SerializeField]private string m_drumrollSound = @"pachinkoRoll";
	[SerializeField]private string m_spinnerSound = @"prizeWheelSpinLoop";
	[SerializeField]private Transform m_wheel;

	[SerializeField]private Transform m_cameraTarget;

	[SerializeField]private SpriteRenderer m_blur;
	[SerializeField]
	private List<SpriteRenderer> m_spriteRens;

	private ParticleSystem m_coins;

	private PlaySoundResult m_drumrollLoop; 
	private PlaySoundResult m_spinnerLoop; 

	[System.NonSerialized]
	private GrabNode[] m_nodes = new GrabNode[NUM_NODES];
	[System.NonSerialized]
	private SpinnerPrizeTypes[] m_prizes = new SpinnerPrizeTypes[NUM_NODES];

	private SpinnerState m_state = new SpinnerState();

	/// <summary>
	/// Stays -1 until a node is grabbed, and GetWonPrize returns NONE while it is -1.
	/// </summary>
	private int m_selectedIndex = -1;
	/// <summary>
	/// Either +1 or -1; it scales both the player's push and the angle step.
	/// </summary>
	private float m_direction = 1;

	#region structs

	public enum SpinnerPrizeTypes
	{
		COINS_75 = 0,
		COINS_100 ,
		COINS_125,
		COINS_250,
		/// <summary>
		/// COINS_MAX aliases COINS_250, so a comparison against either covers every coin prize;
		/// NONE comes right after them.
		/// </summary>
		COINS_MAX = 3,
		NONE = 4
	}

	public enum State
	{
		IDLE,
		SPIN_UP,
		SPINNING,
		ATTACHED
	}

	public class SpinnerState : StateTimed
	{
		public State State { get { return (State)m_state; } set { SetState((int)value); } } 
	}
	#endregion


	private bool m_prizeGiven;
	private GrabNode m_playerNode;

	private const float SPIN_UP_TIME = 0.5f;
	private const int NUM_NODES = 8;

	private float m_speedSelected;
	private float m_currentSpin;
	private float m_spinSpeed;

	public Transform CameraTarget
	{
		get { return m_cameraTarget; }
	}

	void Awake()
	{
	}

	public override bool InitTemplate()
	{
		for (int i = 0; i < NUM_NODES; i++)
		{
			// Each node starts at the wheel centre, and UpdateNodes then moves it onto the rim.
			m_nodes[i] = Game.Entities.Spawn(@"grabNode", m_nodeType, m_wheel.position) as GrabNode;
			if (m_nodes[i])
			{
				m_nodes[i].Transform.SetParent(Transform);
			}
		}

		m_state.State = State.IDLE;

		m_currentSpin = UnityEngine.Random.Range(0f, 180f);
		// The direction comes from the parity of the angle's integer part: 37.6 gives 37, which is
		// odd, so +1; 42.1 gives -1.
		m_direction = ((int)m_currentSpin & 1) > 0 ? 1 : -1;
		// With the defaults of 180 and 40, the top speed falls between 180 and 220 degrees per
		// second.
		m_speedSelected = UnityEngine.Random.Range(m_speed, m_speed + m_speedRange);

		m_prizeGiven = false;
		m_playerNode = null;

		// Places the new nodes on the rim at once; this works only because m_prizeGiven was
		// cleared just above.
		UpdateNodes();

		m_spinSpeed = 0;

		SetUpPrizes();

		gameObject.SetActive(true);

		Game.Level.OnPrizeSpinnerSpawn(this);

		SetupSpinnerSound();

		return true;
	}

	private void SetupSpinnerSound()
	{
		if (m_spinnerLoop == null)
		{
			// Starts silent at half pitch, and UpdateSpinnerSound raises both with speed; this is
			// skipped while a loop is already held.
			m_spinnerLoop = Sound.PlayAndRemember(m_spinnerSound, 1, null, 0, 
				null, false, false);
			if (m_spinnerLoop != null)
			{
				m_spinnerLoop.ActingVariation.VarAudio.pitch = 0.5f;
				m_spinnerLoop.ActingVariation.VarAudio.volume = 0.0f;
			}
		}
	}

	private void SetUpPrizes()
	{
		m_selectedIndex = -1;

		m_prizes[0] = SpinnerPrizeTypes.COINS_250;		
		m_prizes[1] = SpinnerPrizeTypes.COINS_75;
		m_prizes[2] = SpinnerPrizeTypes.COINS_125;		
		m_prizes[3] = SpinnerPrizeTypes.COINS_100;
		m_prizes[4] = SpinnerPrizeTypes.COINS_125;		
		m_prizes[5] = SpinnerPrizeTypes.COINS_75;
		m_prizes[6] = SpinnerPrizeTypes.COINS_125;		
		m_prizes[7] = SpinnerPrizeTypes.COINS_100;

		// Renderer i shows the sprite of prize i; when the index or the sprite is out of range,
		// the renderer is left blank.
		for (int i = 0; i < m_spriteRens.Count; i++)
        {
            if (m_spriteRens[i].NotNull() && i < m_prizes.Length && 
            	(int)m_prizes[i] < m_prizeSprites.Length)
            {
                m_spriteRens[i].sprite = m_prizeSprites[(int)m_prizes[i]];
            }
            else if (m_spriteRens[i].NotNull())
            {
            	m_spriteRens[i].sprite = null;
            }
        }
	}

	void FixedUpdate()
	{
		UpdateNodes();
	}

	void Update()
	{
		UpdateLevelEntity(m_playerNode == null ? LevelEntity.MoveOption.NONE : LevelEntity.MoveOption.NORMAL);

		UpdateSpinnerSound();
	}

	private void UpdateSpinnerSound()
	{
		if (m_spinnerLoop != null)
		{
			// At top speed the pitch is 2.2 and the volume hits its 0.5 cap; at a quarter of top
			// speed the pitch is 1.3 and the volume 0.25.
			m_spinnerLoop.ActingVariation.VarAudio.pitch = 1 + Mathf.Abs(m_spinSpeed) * 1.2f / m_speedSelected;
			m_spinnerLoop.ActingVariation.VarAudio.volume = Mathf.Min(0.5f, Mathf.Abs(m_spinSpeed) / m_speedSelected);
		}
	}

	public SpinnerPrizeTypes GetWonPrize()
	{
		if (m_selectedIndex >= 0)
		{
			return m_prizes[m_selectedIndex];
		}

		return SpinnerPrizeTypes.NONE;
	}

	private void UpdateNodes()
	{
		if (m_prizeGiven)
		{
			// Stop updating nodes!
			return;
		}

		// Ticks the state timer; because this runs from FixedUpdate, Time.deltaTime below gives
		// the fixed step.
		m_state.Update();

		// Spin up
		if (m_state.State == State.SPIN_UP)
		{
			// Eases from 0 to m_speedSelected over SPIN_UP_TIME; SPINNING has no branch, so the
			// speed then holds.
			if (m_state.IsFinished(SPIN_UP_TIME))
			{
				m_state.State = State.SPINNING;
			}
			else
			{
				// Sine spin up
				m_spinSpeed = LeanTween.EvaluateTween(LeanTweenType.easeInOutSine, 0, m_speedSelected, m_state.GetTimeScaled(SPIN_UP_TIME));
			}
		}
		else if (m_state.State == State.ATTACHED)
		{
			if (m_playerNode)
			{
				GrabNode node = m_playerNode;

				Vector2 pos = node.Transform.position - m_wheel.position;
				pos = pos.normalized;

				Vector2 dir = new Vector2(-1, 0);

				// dot is 1 when the node is straight left of the centre, -1 when it is straight
				// right and 0 above or below; with force 10, dot 1 and a step of 0.02, the push
				// adds 0.2 times m_direction.
				float dot = dir.Dot(pos);

				// We simulate a 2d friction model. This should be okay given the limited degrees of freedom
				// of the spinner
				m_spinSpeed += m_playerForce * dot * m_direction * Time.deltaTime;

				float oldSpeed = m_spinSpeed;

				// Drag acts only away from the horizontal extremes: first a fixed m_dragLinear *
				// dt toward zero, snapping to zero if the speed is smaller, then a share of the
				// speed clamped so it cannot reverse the sign.
				if (Mathf.Abs(dot) < 0.8f)
				{
					// Apply drag
					if (Mathf.Abs(m_spinSpeed) < m_dragLinear * Time.deltaTime)
					{
						m_spinSpeed = 0;
					}
					else
					{
						m_spinSpeed -= m_spinSpeed.Sign() * m_dragLinear * Time.deltaTime;

						float speedUsed = Mathf.Abs(m_spinSpeed) * m_dragCoefficient * Time.deltaTime;
						speedUsed = speedUsed.ClampToCeiling(Mathf.Abs(m_spinSpeed));

						m_spinSpeed -= m_spinSpeed.Sign() * speedUsed;
					}
				}
				// Guard so the drag step never leaves the speed larger than it was right after the
				// push.
				if (Mathf.Abs(m_spinSpeed) > Mathf.Abs(oldSpeed))
				{
					// Stay constant
					m_spinSpeed = oldSpeed;
				}
			}
		}

		// Update our spin
		m_currentSpin += m_spinSpeed * m_direction * Time.deltaTime;


		// Since m_direction scales both the push and the angle step, a push changes the angle by
		// dot alone; the nodes sit 45 degrees apart at m_radius from the centre.
		float spinInc = 360f / NUM_NODES;
		for (int i = 0; i < NUM_NODES; i++)
		{
			float degrees = m_currentSpin + i * spinInc;

			m_nodes[i].Transform.position = m_wheel.position.ToVector2() +
												(degrees.DegreesToVector() * m_radius);
		}

		m_wheel.SetAbsoluteRotZ(m_currentSpin);

		// Blur alpha is 0 at a fifth of top speed and 1.2 at top speed.
		m_blur.color =  new Color(1,1,1,m_spinSpeed *1.5f/m_speedSelected-0.3f);
	}

	public void StartDrumroll()
	{
		// The drumroll loop is held until a node is grabbed or the spinner despawns.
		m_drumrollLoop = Sound.PlayAndRemember(m_drumrollSound, 1, null, 0, 
			null, false, false);

		if (m_drumrollLoop != null && m_drumrollLoop.ActingVariation != null)
		{
			m_drumrollLoop.ActingVariation.VarAudio.volume = 1.0f;
		}

		Sound.Play(Template.m_soundBeginMode);
	}

	public void OnPlayerAttached(GrabNode node)
	{
		// Save which node was attached
		int i = 0;
		// node must be one of this wheel's nodes, so the loop leaves i at its index for
		// m_playerNode.
		for (; i < NUM_NODES; i++)
		{
			if (node == m_nodes[i])
			{
				m_selectedIndex = i;
				break;
			}
		}

		if (m_drumrollLoop != null && m_drumrollLoop.ActingVariation != null)
		{
			m_drumrollLoop.ActingVariation.Stop(false, false);
		}

		m_drumrollLoop = null;

		Sound.Play(Template.m_soundHitNode);

		m_playerNode = m_nodes[i];

		// Relies on m_selectedIndex, so it must come after the search above.
		RetractNonAttached();

		m_state.State = State.ATTACHED;

		Game.UI.Title.PrizeWheelArrows.StopFlashing();
	}

	public void GivePrizeEffects()
	{
		// True for every coin prize; NONE skips the particles.
		if ((int)(GetWonPrize()) <= (int)(SpinnerPrizeTypes.COINS_250))
		{
			m_coins = Game.Entities.SpawnParticle("luckySlingCoins", Transform.position, null).GetComponent<ParticleSystem>();

			// Particles run for the coin count divided by 100 seconds: 250 coins give 2.5 s and 75
			// give 0.75 s.
			LeanTween.delayedCall(GetPrizeCoinsAmount() / (100f), StopCoins);
		}

		Sound.Play(Template.m_soundGivePrize);

		if (m_spinnerLoop != null)
		{
			m_spinnerLoop.ActingVariation.Stop(false, false);
		}
		m_spinnerLoop = null;

		// From now on UpdateNodes returns early, which freezes the wheel and its nodes.
		m_prizeGiven = true;
	}

	void StopCoins()
	{
		m_coins.Stop();
		m_coins = null;
	}

	public override void OnDespawn()
	{
		// Despawn nodes
		for (int i = 0; i < NUM_NODES; i++)
		{
			// Only live nodes are despawned, but every slot is cleared.
			if (EntityExtensions.NotNullOrDespawned(m_nodes[i]))
			{
				m_nodes[i].Despawn();
			}
			m_nodes[i] = null;
		}

		Game.Level.OnPrizeSpinnerDespawn(this);

		if (m_spinnerLoop != null)
		{
			m_spinnerLoop.ActingVariation.Stop(false, false);
			m_spinnerLoop = null;
		}

		if (m_drumrollLoop != null && m_drumrollLoop.ActingVariation != null)
		{
			m_drumrollLoop.ActingVariation.Stop(false, false);
		}

		m_drumrollLoop = null;
	}

	internal int GetPrizeCoinsAmount()
	{
		switch (GetWonPrize())
		{
			case SpinnerPrizeTypes.COINS_75:
				return 75;
			case SpinnerPrizeTypes.COINS_100:
				return 100;
			case SpinnerPrizeTypes.COINS_125:
				return 125;
			case SpinnerPrizeTypes.COINS_250:
				return 250;
			default:
				return 0;
		}
	}

	internal void RetractAll()
	{
		for (int i = 0; i < NUM_NODES; i++)
		{
			if (EntityExtensions.NotNullOrDespawned(m_nodes[i]))
			{
				m_nodes[i].UseNode();
			}
		}
	}

	internal void RetractNonAttached()
	{
		for (int i = 0; i < NUM_NODES; i++)
		{
			// With no selection (-1), this retracts all eight nodes.
			if (i != m_selectedIndex)
			{
				m_nodes[i].UseNode();
			}
		}
	}

	internal void StartSpin()
	{
		// Works only from IDLE, so later calls are ignored.
		if (m_state.State == State.IDLE)
		{
			m_state.State = State.SPIN_UP;
			m_spinSpeed = 0;
		}
	}

	public bool IsIdle
	{
		get { return m_state.State == State.IDLE; }
	}
}

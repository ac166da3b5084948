/*
 * Drives one grabbable level node whose look and behaviour come from a GrabNodeTemplate.
 * InitTemplate sets sprites, collider radius, flashing and any level registration from the
 * template id. OnGrab, Detach, UseNode and Expire change the grab state. Each frame, Update counts
 * hang time, flashes a warning, expires the node, re-extends it after a reuse delay, plays the
 * bounce and passes a move option to UpdateLevelEntity. Being extended (m_grabbable) and being
 * held (m_grabbedBy) are tracked separately: ExtendNode and RetractNode change the first, OnGrab
 * and Detach the second.
 */
using UnityEngine;

public class GrabNode : EntityTemplated<GrabNodeTemplate>
{
	/// <summary>
	/// Template ids; InitTemplate, Update and ChangeToEasy compare Template.Id against these.
	/// </summary>
	public class Templates
	{
		public const string REGULAR = "tplRegular";

		public const string FAST = "tplFast";

		public const string START = "tplStart";

		public const string FINISH = "tplFinish";

		public const string HEAD_START = "tplHeadStart";

		public const string PRIZE = "tplPrize";

		public const string EASY = "tplEasy";

		public const string MEDIUM = "tplMedium";

		public const string HARD = "tplHard";

		public const string CHAR_SELECT = "tplCharSelect";

		public const string CHAR_SELECT_LOCKED = "tplCharSelectLocked";

		public const string REVIVE = "tplRevive";

		public const string LEVEL_COMPLETE = "tplLevelComplete";

		public const string GAME_PRIZE = "tplGamePrize";

		public const string PRIZE_WHEEL_LAUNCH = "tplLuckySlingLaunch";

		public const string PRIZE_WON = "tplPrizeWon";

		public const string CREDITS = "tplCredits";

		public const string FLYING = "tplFlying";

		public const string FLYING_FAST = "tplFlyingFast";

		public const string CHALLENGE_FIRST = "tplChallengeFirst";

		public const string CUSTOMIZE = "tplCustomize";

		public const string PROGRESS = "tplProgress";
	}

	/// <summary>
	/// InitTemplate sets PRIMARY for the start node and NONE for all others; SetSorting can
	/// override it afterwards.
	/// </summary>
	public enum SetSortingType
	{
		NONE,
		ODD,
		EVEN,
		PRIMARY
	}

	[SerializeField]
	private CircleCollider2D m_collider;

	[SerializeField]
	private SpriteRenderer m_node;

	[SerializeField]
	private SpriteRenderer m_nodeBacking;

	[SerializeField]
	private GameObject m_startNodeBacking;

	[SerializeField]
	private SpriteRenderer m_light;

	[SerializeField]
	private GameObject m_shadow;

	[SerializeField]
	private GameObject m_wings;

	[SerializeField]
	private Sprite m_disabledSprite;

	[SerializeField]
	private AnimationCurvePrefab m_bounceUp;

	[SerializeField]
	private AnimationCurvePrefab m_bounceDown;

	/// <summary>
	/// Seconds spent ungrabbed since the last noisy retract; Update re-extends the node once this
	/// reaches m_reuseTime.
	/// </summary>
	private float m_reuseTimer;

	/// <summary>
	/// Hang time left while grabbed, set from the template in OnGrab.
	/// </summary>
	private float m_timer;

	/// <summary>
	/// Seconds since UpdateFlash last toggled the light.
	/// </summary>
	private float m_flashTimer;

	private CharacterBase m_grabbedBy;

	private bool m_isLit;

	private float m_bounceTimer;

	private bool m_bouncingUp;

	private bool m_bouncingDown;

	/// <summary>
	/// Captured in Awake so InitTemplate can restore it before applying any per-template radius,
	/// which keeps one template's radius from carrying over to the next.
	/// </summary>
	private float m_originalColliderRadius;

	/// <summary>
	/// Zero disables flashing; Update calls UpdateFlash only when this is positive.
	/// </summary>
	private float m_flashInterval;

	public const float PRIZE_FLASH_TIME = 0.4f;

	/// <summary>
	/// Mirrors Template.m_stopsOnGrab; such nodes show wings instead of a shadow while free.
	/// </summary>
	private bool m_hasWings;

	private GrabNode.SetSortingType m_sortingType = GrabNode.SetSortingType.NONE;

	public void SetSorting(GrabNode.SetSortingType sort)
	{
		this.m_sortingType = sort;
	}

	public GrabNode.SetSortingType GetSortingType()
	{
		return this.m_sortingType;
	}

	public float FlashInterval
	{
		get
		{
			return this.m_flashInterval;
		}
		set
		{
			this.m_flashInterval = value;
		}
	}

	public bool IsLit
	{
		get
		{
			return this.m_isLit;
		}
		set
		{
			this.m_isLit = value;
		}
	}

	/// <summary>
	/// True while a character holds the node, whether or not the node is extended (Grabbable).
	/// </summary>
	public bool IsGrabbed
	{
		get
		{
			return this.m_grabbedBy.NotNull<CharacterBase>();
		}
	}

	public CharacterBase Grabber
	{
		get
		{
			return this.m_grabbedBy;
		}
	}

	public bool Grabbable
	{
		get
		{
			return this.m_grabbable;
		}
	}

	private void Awake()
	{
		this.m_originalColliderRadius = this.m_collider.radius;
	}

	public void SetRenderMode(bool enable)
	{
		if (enable)
		{
			base.transform.SetLayerOnAllChildren(LayerMask.NameToLayer("PrizeRender"));
		}
		else
		{
			base.transform.SetLayerOnAllChildren(LayerMask.NameToLayer("GrabNode"));
		}
	}

	public override bool InitTemplate()
	{
		this.SetRenderMode(false);
		this.m_node.sprite = base.Template.m_sprite;
		this.m_light.sprite = base.Template.m_lightSprite;
		this.m_nodeBacking.sprite = base.Template.m_backingSprite;
		this.Reset(true);
		this.m_collider.radius = this.m_originalColliderRadius;
		this.m_nodeBacking.gameObject.SetActive(true);
		this.m_autoCull = true;
		// Prize nodes, and any node in prize-wheel or character-select mode, are not auto-culled;
		// UpdateLevelEntity receives the inverse of m_autoCull.
		if (base.Template.Id == "tplPrize" || Game.State.PrizeWheelMode || Game.State.CharSelectMode)
		{
			this.m_autoCull = false;
		}
		if (base.Template.m_isPrizeNode)
		{
			this.m_flashInterval = 0.4f;
		}
		else
		{
			this.m_flashInterval = 0f;
		}
		// Per-id setup; ids not listed keep the original radius. For example, tplChallengeFirst
		// gets radius 1.5, a 0.5 s flash and starts retracted without a bounce, while tplFinish
		// gets radius 1.5, a lit light and becomes the daily challenge finish node.
		string id = base.Template.Id;
		if (id != null)
		{
			if (id != "tplStart")
			{
				if (id != "tplChallengeFirst")
				{
					if (id != "tplHeadStart")
					{
						if (id != "tplCustomize")
						{
							if (id != "tplLuckySlingLaunch")
							{
								if (id == "tplFinish")
								{
									this.m_collider.radius = 1.5f;
									this.TurnOnLight();
									Game.State.GetState<GameStateDailyChallenge>().FinishNode = this;
								}
							}
							else
							{
								this.m_collider.radius = 2f;
							}
						}
						else
						{
							Game.Level.RegisterCustomizeNode(this);
							this.m_collider.radius = 2f;
						}
					}
					else
					{
						this.m_collider.radius = 1.4f;
					}
				}
				else
				{
					Game.Level.RegisteChallengeStartNode(this);
					this.m_flashInterval = 0.5f;
					this.m_collider.radius = 1.5f;
					this.RetractNode(false);
				}
			}
			else
			{
				Game.Level.RegisterStartNode(this);
				this.m_collider.radius = 2f;
			}
		}
		if (base.Template.Id == "tplStart")
		{
			this.m_startNodeBacking.SetActive(true);
			this.m_sortingType = GrabNode.SetSortingType.PRIMARY;
		}
		else
		{
			this.m_startNodeBacking.SetActive(false);
			this.m_sortingType = GrabNode.SetSortingType.NONE;
		}
		this.m_hasWings = base.Template.m_stopsOnGrab;
		this.m_shadow.SetActive(!this.m_hasWings);
		this.m_wings.SetActive(this.m_hasWings);
		return true;
	}

	public override void OnDespawn()
	{
	}

	protected override void OnSetSpawnPlaceholder()
	{
		if (this.m_nodeBacking.NotNull<SpriteRenderer>())
		{
			// The backing is shown for stationary nodes and circular movers, and hidden for any
			// other movement.
			this.m_nodeBacking.gameObject.SetActive(!this.m_spawnPlaceholder.MoveParams.HasMovement() || this.m_spawnPlaceholder.MoveParams.HasCircularMovement());
		}
	}

	/// <summary>
	/// Seconds of hang time left at which the warning flash starts.
	/// </summary>
	private float m_warningTime = 2f;

	/// <summary>
	/// Seconds a noisily retracted node stays down before it can auto-extend.
	/// </summary>
	private float m_reuseTime = 1f;

	/// <summary>
	/// Length of the bounce animation; Update calls DoBounce while m_bounceTimer is below it.
	/// </summary>
	private float m_bounceTime = 0.4f;

	private bool m_autoCull = true;

	/// <summary>
	/// Drives the start node's alpha in Update; the initial 10 keeps the node fully opaque until
	/// FadeOut resets this.
	/// </summary>
	private float m_fadeTimer = 10f;

	/// <summary>
	/// Set by AllowGrab to override the template's grab and detach limits; Reset clears it.
	/// </summary>
	private bool m_manualAllowGrab;

	private bool m_grabbable;

	private void Reset(bool quietly = true)
	{
		this.m_manualAllowGrab = false;
		this.m_grabbedBy = null;
		this.TurnOffLight();
		this.m_grabbable = true;
		this.m_node.color = Color.white;
		if (quietly)
		{
			this.ExtendNode(true);
		}
		else
		{
			this.ExtendNode(false);
		}
		// Starting above the prize interval of 0.4 makes a prize node toggle on its first flashing
		// frame. With a 0.5 interval, it toggles once one frame's time has been added.
		this.m_flashTimer = 0.5f;
	}

	public void OnGrab(CharacterBase grabber)
	{
		// Hang time restarts at every grab, and a winged node swaps its wings for a shadow while
		// held.
		this.m_grabbedBy = grabber;
		this.m_timer = base.Template.m_hangTime;
		if (this.m_hasWings)
		{
			this.m_shadow.SetActive(true);
			this.m_wings.SetActive(false);
		}
	}

	private void Update()
	{
		LevelEntity.MoveOption moveOption = LevelEntity.MoveOption.NORMAL;
		if (this.IsGrabbed)
		{
			// A hang time of 0 or less means the node never expires.
			if (base.Template.m_hangTime > 0f)
			{
				// This is checked before the decrement, so expiry happens on the frame after the
				// timer reaches zero; Expire detaches and retracts the node.
				if (this.m_timer <= 0f)
				{
					this.Expire();
					return;
				}
				this.m_timer -= Time.deltaTime;
				if (this.m_timer <= this.m_warningTime)
				{
					this.ShowWarning();
				}
				if (Mathf.Abs(base.transform.position.x) > 4.925f)
				{
					Game.Player.ForceDetach(false);
				}
			}
			// Nodes that stop on grab do not move while held.
			if (base.Template.m_stopsOnGrab)
			{
				moveOption = LevelEntity.MoveOption.NONE;
			}
		}
		else
		{
			this.m_reuseTimer += Time.deltaTime;
		}
		if (this.m_flashInterval > 0f)
		{
			this.UpdateFlash();
		}
		if (this.m_bounceTimer < this.m_bounceTime)
		{
			this.DoBounce();
		}
		// Such nodes move only while held. Once released, a node that has moved is reset (RESET)
		// and an unmoved one stays put; while held, it stops after m_moveTimeLimit when that limit
		// is positive.
		if (base.Template.m_onlyMovesWhenGrabbed)
		{
			if (!this.IsGrabbed)
			{
				moveOption = ((this.MoveTimer > 0f) ? LevelEntity.MoveOption.RESET : LevelEntity.MoveOption.NONE);
			}
			else if (base.Template.m_moveTimeLimit > 0f && this.MoveTimer > base.Template.m_moveTimeLimit)
			{
				moveOption = LevelEntity.MoveOption.NONE;
			}
		}
		if (base.Template.Id == "tplStart")
		{
			// Alpha is 2t − 2 for fade time t: at or below 0 for the first second after FadeOut,
			// reaching 1 at t = 1.5 s. Mathf.Max over a single element simply returns that
			// element.
			this.m_node.color = new Color(1f, 1f, 1f, Mathf.Max(new float[]
			{
				-2f + this.m_fadeTimer * 2f
			}));
			this.m_fadeTimer += Time.deltaTime;
		}
		base.UpdateLevelEntity(moveOption, !this.m_autoCull, 0f);
		// Auto-extends only in normal or daily-challenge play, and only once a retracted node has
		// been down for m_reuseTime (1 s) since its noisy retract.
		if (base.Template.m_autoExtends && (Game.State.NormalMode || Game.State.DailyChallengeMode) && Game.State.IsPlaying && !this.m_grabbable && this.m_reuseTimer >= this.m_reuseTime)
		{
			this.ExtendNode(false);
		}
	}

	private void DoBounce()
	{
		// Progress is m_bounceTimer / m_bounceTime; for example, 0.2 s into a 0.4 s bounce samples
		// the curve at 0.5 for the node's uniform scale. A quiet extend or retract clears both
		// flags, so nothing is scaled.
		this.m_bounceTimer += Time.deltaTime;
		if (this.m_bouncingUp)
		{
			this.m_node.transform.SetLocalScale(this.m_bounceUp.Evaluate(this.m_bounceTimer / this.m_bounceTime));
		}
		else if (this.m_bouncingDown)
		{
			this.m_node.transform.SetLocalScale(this.m_bounceDown.Evaluate(this.m_bounceTimer / this.m_bounceTime));
		}
	}

	private void ShowWarning()
	{
		// Elapsed warning time. For example, with 1 s left it is 1 and the sine argument is 100/3;
		// as m_timer falls the divisor shrinks, so the light blinks faster.
		float flash = this.m_warningTime - this.m_timer;
		flash = Mathf.Sin(flash * 100f / (this.m_timer + 2f));
		if (flash > 0f)
		{
			// The beep plays only when the light turns on, once per blink. Its second argument
			// rises from 0.3 towards about 0.97 as the warning runs out.
			if (!this.IsLit)
			{
				this.TurnOnLight();
				Sound.Play(base.Template.m_soundWarning, 0.3f + (this.m_warningTime - this.m_timer) / 3f, new float?(2f), 0f, null, false, false);
			}
		}
		else if (this.IsLit)
		{
			this.TurnOffLight();
		}
	}

	private void UpdateFlash()
	{
		// Retracted nodes stop toggling, but the timer keeps counting, so the next toggle happens
		// at once after ExtendNode.
		if (this.m_flashTimer > this.m_flashInterval && this.m_grabbable)
		{
			if (this.m_isLit)
			{
				this.TurnOffLight();
			}
			else
			{
				this.TurnOnLight();
			}
			this.m_flashTimer = 0f;
		}
		this.m_flashTimer += Time.deltaTime;
	}

	public void TurnOnLight()
	{
		this.m_light.gameObject.SetActive(true);
		this.m_isLit = true;
	}

	public void TurnOffLight()
	{
		this.m_light.gameObject.SetActive(false);
		this.m_isLit = false;
	}

	public void ExtendNode(bool quietly = false)
	{
		this.m_node.sprite = base.Template.m_sprite;
		this.m_node.sortingLayerName = "PlayerFront";
		this.m_grabbable = true;
		this.m_bouncingDown = false;
		this.m_bouncingUp = false;
		this.m_shadow.SetActive(!this.m_hasWings);
		// A noisy extend bounces up and spawns dust only for wingless nodes; otherwise the scale
		// snaps back to 1.
		if (!quietly && !this.m_hasWings)
		{
			this.m_bouncingUp = true;
			this.m_bounceTimer = 0f;
			Game.Entities.SpawnParticle("nodeDust", base.transform.position, null, null);
		}
		else
		{
			this.m_node.transform.SetLocalScale(1f);
		}
	}

	public void RetractNode(bool quietly = false)
	{
		this.m_node.sprite = this.m_disabledSprite;
		this.m_node.sortingLayerName = "PlayerBack";
		this.m_grabbable = false;
		this.m_bouncingUp = false;
		this.m_bouncingDown = false;
		this.m_shadow.SetActive(false);
		this.TurnOffLight();
		// Only a noisy retract restarts the reuse delay. Winged nodes skip the bounce and dust but
		// still restart it.
		if (!quietly)
		{
			if (!this.m_hasWings)
			{
				this.m_bouncingDown = true;
				this.m_bounceTimer = 0f;
				Game.Entities.SpawnParticle("nodeDust", base.transform.position, null, null);
			}
			this.m_reuseTimer = 0f;
		}
		else
		{
			this.m_node.transform.SetLocalScale(1f);
		}
	}

	public void Detach()
	{
		this.m_grabbedBy = null;
		if (this.IsLit)
		{
			this.TurnOffLight();
		}
		// Winged nodes show their wings again once free.
		if (this.m_hasWings)
		{
			this.m_shadow.SetActive(false);
			this.m_wings.SetActive(true);
		}
	}

	/// <summary>
	/// Expire always retracts the node, while UseNode retracts it only when the template retracts.
	/// </summary>
	private void Expire()
	{
		this.Detach();
		this.TurnOffLight();
		this.RetractNode(false);
	}

	internal void UseNode()
	{
		this.Detach();
		this.TurnOffLight();
		if (base.Template.m_retracts)
		{
			this.RetractNode(false);
		}
	}

	public void AllowGrab()
	{
		this.m_manualAllowGrab = true;
	}

	/// <summary>
	/// AllowGrab overrides the template's m_notGrabbable until the next Reset.
	/// </summary>
	public bool IsGrabbable()
	{
		return this.m_manualAllowGrab || !base.Template.m_notGrabbable;
	}

	internal bool IsDetachable()
	{
		return this.m_manualAllowGrab || !base.Template.IsNotDetachable();
	}

	public void FadeOut()
	{
		this.m_fadeTimer = 0f;
	}

	public void SetNodeSortingLayer(string sortingDefine)
	{
		this.m_node.sortingLayerName = sortingDefine;
	}

	/// <summary>
	/// Swaps fast templates for their slower counterparts; other templates are left unchanged.
	/// </summary>
	internal void ChangeToEasy()
	{
		if (base.Template.Id == "tplFast")
		{
			base.SwitchTemplate(Game.Entities.GetTemplate<GrabNodeTemplate>("grabNode", "tplRegular"));
		}
		else if (base.Template.Id == "tplFlyingFast")
		{
			base.SwitchTemplate(Game.Entities.GetTemplate<GrabNodeTemplate>("grabNode", "tplFlying"));
		}
	}

	private void OnTriggerEnter2D(Collider2D col)
	{
		// Touching a collider tagged TurnTable expires the node at once.
		if (col.CompareTag("TurnTable"))
		{
			this.Expire();
		}
	}
}

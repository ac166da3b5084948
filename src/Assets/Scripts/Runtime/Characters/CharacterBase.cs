/*
 * Controls a character that hangs from grab nodes, follows a pointer drag while held and, on
 * release, turns the pull distance into a launch velocity through a range mapping. Each physics
 * step, FixedUpdate clears the per-step push vectors and UpdatePlayer works out a velocity from
 * spring force, drag, boost or head start, then writes it back to the Rigidbody2D. Update handles
 * arms, face, chameleon colour and score height. Collision and trigger callbacks attach to nodes,
 * record squash contacts and send deaths through Die, which branches on the game state id.
 * OnAllocate must run before InitTemplate, because InitTemplate uses the cached rigidbody and
 * collider.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class CharacterBase : EntityTemplated<CharacterTemplate>
{
	public enum SpecialModeType
	{
		NORMAL,
		NON_INTERACTIVE,
		SILLOUETTE
	}

	/// <summary>
	/// Maps pull distance to launch speed. InputLower is the smallest pull that counts as a jump,
	/// InputUpper is the furthest the body may be dragged from its node, and OutputUpper is the
	/// base speed for head starts and forced jumps.
	/// </summary>
	[SerializeField]
	private RangeNormaliser m_jumpMapping;

	/// <summary>
	/// Used instead of m_jumpMapping for launch speed in pachinko mode; it is not scaled by the
	/// physics jump power.
	/// </summary>
	[SerializeField]
	private RangeNormaliser m_jumpMappingPachinko;

	/// <summary>
	/// Overwritten with the current position by InitPlayer; NON_INTERACTIVE characters are pulled
	/// back toward it in UpdatePlayer.
	/// </summary>
	private Vector2 m_startPos = new Vector2(0f, -1f);

	/// <summary>
	/// InitPhysics and OverrideGravity multiply the template gravity factor by the literal 7 rather
	/// than by this constant.
	/// </summary>
	private const float BASE_GRAVITY = 7f;

	private const float BASE_DRAG_CONNECTED = 0.9f;

	private const float BASE_DRAG_GRABBIN = 0.5f;

	/// <summary>
	/// Effective values are the base constant times the physics template factor; for example, a
	/// drag factor of 1.1 gives 0.9 * 1.1 = 0.99 velocity kept per step.
	/// </summary>
	private float m_gravity = 7f;

	private float m_dragConnected = 0.9f;

	private float m_dragGrabbing = 0.5f;

	/// <summary>
	/// Half-width of the horizontal band that the drag target is clamped into, so x stays within
	/// -3.75 to 3.75.
	/// </summary>
	private float m_bounds = 3.75f;

	/// <summary>
	/// Velocity at the end of the previous UpdatePlayer; used to spot the apex (y going from &gt;=
	/// 0 to &lt; 0) and copied into m_velocityDeath.
	/// </summary>
	private Vector2 m_velocityPrev = Vector2.zero;

	/// <summary>
	/// Set to 0.12 seconds on detach; while it is positive, the node just left cannot be grabbed
	/// again, though other nodes can.
	/// </summary>
	private float m_regrabTimer;

	private int m_lastGrabbedNodeId;

	/// <summary>
	/// Counts tplFast nodes grabbed in a row; AttachToNode resets it on any other grab.
	/// </summary>
	private int m_consecutiveHardNodesGrabbed;

	private GrabNode m_lastGrabbedNode;

	private bool m_bonusHeadStartActive;

	private Rigidbody2D m_rigidbody;

	/// <summary>
	/// Raw world pointer position; outside pachinko it sets the release pull distance and the jump
	/// direction.
	/// </summary>
	private Vector3 m_trueClickPos;

	/// <summary>
	/// Clamped copy of the pointer position that the spring in UpdatePlayer pulls the body toward
	/// while held.
	/// </summary>
	private Vector2 m_boundedClickPos;

	private GrabNode m_node;

	/// <summary>
	/// Stored by OnCollisionEnter2D, then used and cleared by AddImpactSquash in the next
	/// UpdatePlayer.
	/// </summary>
	private Collision2D m_lastCollision;

	/// <summary>
	/// True while a pointer hold on the node is accepted; cleared on release, detach, or when a
	/// squasher contact is recorded.
	/// </summary>
	private bool m_validClick;

	/// <summary>
	/// Set on release with enough pull; the next UpdatePlayer calls DoJump while still attached.
	/// </summary>
	private bool m_jumping;

	private bool m_touching;

	private bool m_forceJumping;

	private bool m_hasGotPastStart;

	/// <summary>
	/// Builds up while the player is slow and unattached; after 3 seconds Update applies an impulse
	/// and resets it.
	/// </summary>
	private float m_dislogeNudgeTimer;

	/// <summary>
	/// Position of the node just left; the arms keep reaching for it while the character moves
	/// closer, and HideArms clears it.
	/// </summary>
	private Vector2? m_lastGrabbedNodePos;

	/// <summary>
	/// Squared distance to m_lastGrabbedNodePos from the previous frame; SetupArms hides the arms
	/// once this stops shrinking.
	/// </summary>
	private float m_lastGrabbedDistanceToNodeSqr;

	[SerializeField]
	protected SquashAndStretch m_playerScaler;

	/// <summary>
	/// Grab handle radius on ordinary nodes; the smaller non-player radius is used on start,
	/// char-select and customise nodes.
	/// </summary>
	[SerializeField]
	private float m_grabberRadiusPlayer = 3.22f;

	[SerializeField]
	private float m_grabberRadiusNonPlayer = 1.3f;

	[SerializeField]
	protected SpriteRenderer m_bodySprite;

	[SerializeField]
	private Transform m_silhouetteSprite;

	[SerializeField]
	private SpriteRenderer m_leftArmSprite;

	[SerializeField]
	private SpriteRenderer m_rightArmSprite;

	[SerializeField]
	private GrabHandle m_grabber;

	[SerializeField]
	private SpriteRenderer m_shadow;

	[SerializeField]
	protected CharacterFaceBase m_face;

	/// <summary>
	/// Limbs spawned by InitLimbs; DespawnLimbs despawns and clears them.
	/// </summary>
	protected List<Limb> m_limbsAdded = new List<Limb>();

	private bool m_bonusHeadStart;

	private bool m_boostActive;

	private float m_boostHeight;

	/// <summary>
	/// Pull distances, stretch and arm angles are divided by this, so a character at scale 2 pulled
	/// 4 units counts as a pull of 2.
	/// </summary>
	private float m_scaleMultiplier = 1f;

	/// <summary>
	/// DoBoost sets the boost target height this far above the current position.
	/// </summary>
	private float m_boostDistance = 50f;

	/// <summary>
	/// Target height for the head start: 80 plus a random 0 to 40, then optionally 70 more for the
	/// mega variant.
	/// </summary>
	private float m_headStartHeight;

	private float m_headStartStandardHeight = 80f;

	private float m_headStartBonusHeight = 70f;

	private float m_headStartVariation = 40f;

	/// <summary>
	/// The literal 0.05 added to every squash stretch in UpdatePlayer has the same value.
	/// </summary>
	private const float STRETCH_FUDGE = 0.05f;

	private Vector2 m_velocityDeath = Vector2.zero;

	/// <summary>
	/// Rest distance from node to body; UpdatePlayer measures stretch relative to 1.4 units.
	/// </summary>
	private const float NORMAL_NODE_DISTANCE = 1.4f;

	[HeavyDutyInspector.Comment("Used if none specified in Template", HeavyDutyInspector.CommentType.None)]
	[SerializeField]
	private CharacterDisposition m_defaultDisposition;

	[SerializeField]
	private CharacterPhysicsTemplate m_defaultPhysics;

	/// <summary>
	/// The template's physics if it has one, otherwise m_defaultPhysics; supplies the gravity,
	/// drag, inertia, stretch and wobble factors.
	/// </summary>
	private CharacterPhysicsTemplate m_currentPhysics;

	private EntityParticle m_particlePersistent;

	private EntityParticle m_particleHeadStart;

	private EntityParticle m_rarePachinkoParticles;

	private EntityParticle m_particleBooster;

	/// <summary>
	/// Records the layer last set through SetSortingLayer.
	/// </summary>
	[NonSerialized]
	protected string m_currentSortingLayer = "Player";

	private Collider2D m_collision;

	/// <summary>
	/// Contact normal of a DeathSquash collider seen during this physics step; cleared at the start
	/// of each FixedUpdate. While it is set, grab clicks are rejected and an opposing contact
	/// kills.
	/// </summary>
	private Vector2? m_squasherPushVector;

	/// <summary>
	/// Contact normal of a non-DeathSquash collision in this step, tested against later DeathSquash
	/// contacts.
	/// </summary>
	private Vector2? m_nonSquasherPushVector;

	private bool m_isDead;

	/// <summary>
	/// Makes IsOnScreen true so the face keeps updating off camera; nothing in this class clears
	/// it.
	/// </summary>
	private bool m_forceOnScreen;

	private SpecialModeType m_specialMode;

	public bool IsPlayer => this == Game.Player;

	public GrabNode LastGrabbedNode => m_lastGrabbedNode;

	public Rigidbody2D Rigidbody => m_rigidbody;

	public bool IsGrabbed => m_validClick;

	public bool HasGotPastStart => m_hasGotPastStart;

	public bool BoostActive => m_boostActive;

	public Vector2 VelocityDeath => m_velocityDeath;

	public bool IsDead => m_isDead;

	/// <summary>
	/// DetachFromNode uses the literal 0.12, which matches this.
	/// </summary>
	private const float REGRAB_TIME = 0.12f;

	/// <summary>
	/// InitPhysics uses the literal 0.8 as the pachinko circle collider radius, which matches this.
	/// </summary>
	private const float PACHINKO_COLLISION_RADIUS = 0.8f;

	/// <summary>
	/// While set and the character is unattached, each step's horizontal motion becomes 10% of the
	/// gap to the target x; cleared on attach.
	/// </summary>
	private Vector2? m_fallTarget;

	/// <summary>
	/// Reset by ShowArms and incremented each frame SetupArms positions the arms.
	/// </summary>
	private int m_attachedFrames;

	/// <summary>
	/// Static, so every character shares one colour timer and hue, matching the single shared
	/// chameleon material.
	/// </summary>
	private static float m_chameleonMaterialTimer;

	private const float CHAMELEON_CHANGE_TIME = 1f;

	private static float m_hueTarget;

	private const float EAGLE_DEATH_TIME = 3f;

	/// <summary>
	/// Same value as the squared-speed threshold in Update's nudge check.
	/// </summary>
	private const float NUDGE_DETECT_THRESHOLD = 40f;

	/// <summary>
	/// Same value as the impulse magnitude used in Update's nudge.
	/// </summary>
	private const float NUDGE_FORCE = 16f;

	/// <summary>
	/// Applies twitch to the rigidbody while attached, is passed to face updates, and is cancelled
	/// on theme change.
	/// </summary>
	protected CharacterTwitchControl m_twitchControl = new CharacterTwitchControl();

	public void SetForceOnScreen()
	{
		m_forceOnScreen = true;
	}

	/// <summary>
	/// Passing null clears the target and restores normal horizontal motion.
	/// </summary>
	public void SetFallTarget(Vector2? pos)
	{
		m_fallTarget = pos;
	}

	public CharacterDisposition DefaultDisposition => m_defaultDisposition;

	public Vector2 Velocity => m_rigidbody.velocity;

	public void SetVelocity(Vector2 vel)
	{
		m_rigidbody.velocity = vel;
	}

	/// <summary>
	/// SetLayerOnAllChildren also overwrites the grabber's layer, so leaving prize mode puts the
	/// grabber back on GrabHandle after restoring Player. The shadow is hidden only while prize
	/// rendering is on.
	/// </summary>
	public void SetPrizeRenderMode(bool enable)
	{
		if (enable)
		{
			base.transform.SetLayerOnAllChildren(LayerMask.NameToLayer("PrizeRender"));
			m_shadow.gameObject.SetActive(!enable);
		}
		else
		{
			base.transform.SetLayerOnAllChildren(LayerMask.NameToLayer("Player"));
			m_grabber.gameObject.layer = LayerMask.NameToLayer("GrabHandle");
			m_shadow.gameObject.SetActive(!enable);
		}
	}

	private const float STRETCH_CONSTANT_FLIGHT = 0.05f;

	private const float STRETCH_CONSTANT_GRABBED = 0.15f;

	private const float CHARACTER_PEAK_SPEED = 40f;

	public static int m_properDeaths;

	/// <summary>
	/// The setter stores the mode first, because IsInteractive reads it later in the same setter.
	/// SILLOUETTE swaps to the silhouette material, sorting layer and sprite and hides the
	/// persistent particle. NORMAL shows the particle again. NON_INTERACTIVE leaves the particle
	/// unchanged. The collider and grabber are enabled only in NORMAL.
	/// </summary>
	public SpecialModeType SpecialMode
	{
		get
		{
			return m_specialMode;
		}
		set
		{
			m_specialMode = value;
			m_silhouetteSprite.gameObject.SetActive(false);
			Material customMaterial = GetBodyMaterial();
			string colLayerName = "Player";
			switch (m_specialMode)
			{
				case SpecialModeType.NON_INTERACTIVE:
					break;
				case SpecialModeType.SILLOUETTE:
					{
						customMaterial = Game.Instance.SpriteMaterialSilouette;
						Template.Silhouette.ApplyTo(m_silhouetteSprite, false);
						colLayerName = "PlayerShadow";
						if (m_particlePersistent.NotNullOrDespawned())
						{
							m_particlePersistent.gameObject.SetActive(false);
						}
						break;
					}
				default:
					if (m_particlePersistent.NotNullOrDespawned())
					{
						m_particlePersistent.gameObject.SetActive(true);
					}
					break;
			}
			m_face.SetSpecialMode(value);
			SetMaterialOnSprites(customMaterial, m_specialMode == SpecialModeType.SILLOUETTE);
			SetSortingLayer(colLayerName);
			// This flag is true only for NON_INTERACTIVE, which sets gravity scale to zero on the
			// last line; other modes get m_gravity.
			bool interactive = SpecialMode == SpecialModeType.NON_INTERACTIVE;
			m_shadow.material = Game.Instance.SpriteMaterial;
			bool isInteractive = IsInteractive();
			m_collision.enabled = isInteractive;
			m_grabber.SetActive(isInteractive);
			m_rigidbody.inertia = m_currentPhysics.m_inertia;
			m_rigidbody.gravityScale = (interactive ? 0f : m_gravity);
		}
	}

	/// <summary>
	/// Every sprite renderer under the transform gets the material; for a chameleon outside
	/// silhouette mode the eyes are then set back to the plain material, so only the body cycles
	/// colour.
	/// </summary>
	protected virtual void SetMaterialOnSprites(Material material, bool isSiluette)
	{
		m_transform.SetMaterialOnAllSpriteRenderers(material);
		if (!isSiluette && Template.m_specialMaterial == CharacterTemplate.SpecialMaterialEnum.CHAMELEON)
		{
			m_face.SetMaterialOnEyes(Game.Instance.SpriteMaterial);
		}
	}

	protected virtual Material GetBodyMaterial()
	{
		switch (Template.m_specialMaterial)
		{
			case CharacterTemplate.SpecialMaterialEnum.NORMAL:
				return Game.Instance.SpriteMaterial;
			case CharacterTemplate.SpecialMaterialEnum.CHAMELEON:
				return Game.Instance.SpriteMaterialChameleon;
			default:
				return Game.Instance.SpriteMaterial;
		}
	}

	/// <summary>
	/// Null restores the template-derived value, for example 7 * 1.5 = 10.5. Only the field
	/// changes; the rigidbody picks it up the next time gravityScale is assigned, such as in
	/// UpdatePlayer's free-hanging branch or in DetachFromNode.
	/// </summary>
	public void OverrideGravity(float? amount)
	{
		if (amount.HasValue)
		{
			m_gravity = amount.Value;
		}
		else
		{
			m_gravity = 7f * m_currentPhysics.m_gravity;
		}
	}

	public bool IsInteractive()
	{
		return SpecialMode == SpecialModeType.NORMAL;
	}

	public GrabNode Node => m_node;

	/// <summary>
	/// True while m_node is set and not despawned.
	/// </summary>
	public bool IsAttached => m_node.NotNullOrDespawned();

	private void SetShader(Shader shader)
	{
	}

	/// <summary>
	/// Caches the Rigidbody2D and Collider2D that InitPhysics, SpecialMode and UpdatePlayer use, so
	/// it must run before InitTemplate.
	/// </summary>
	public override void OnAllocate()
	{
		m_rigidbody = GetComponent<Rigidbody2D>();
		m_collision = GetComponent<Collider2D>();
		m_defaultDisposition.Init();
		m_face.Init();
	}

	/// <summary>
	/// UpdatePlayer overwrites this with m_validClick every step, so an outside assignment lasts
	/// only until the next physics step.
	/// </summary>
	public bool Touching
	{
		get
		{
			return m_touching;
		}
		set
		{
			m_touching = value;
		}
	}

	public virtual void InitTemplateChild()
	{
	}

	/// <summary>
	/// Clears the node before InitPlayer runs, so its DetachFromNode hides the arms instead of
	/// recording a last node. InitPhysics must come before InitPlayer, because the SpecialMode
	/// setter reads m_currentPhysics and m_gravity.
	/// </summary>
	public override bool InitTemplate()
	{
		m_node = null;
		m_lastGrabbedNodePos = null;
		SetPrizeRenderMode(enable: false);
		InitPhysics();
		Template.Body.ApplyTo(m_bodySprite.transform, true);
		m_silhouetteSprite.gameObject.SetActive(false);
		InitArms();
		m_face.InitTemplate(Template, this);
		InitTemplateChild();
		m_shadow.color = Template.m_shadowColour;
		m_shadow.transform.SetLocalScale(Template.m_shadowScale);
		m_rarePachinkoParticles = null;
		CreatePersistentParticle();
		OnThemeChanged(Game.Inventory.CurrentTheme);
		InitPlayer();
		return true;
	}

	private void InitArms()
	{
		m_rightArmSprite.sprite = Template.m_spriteGrabbingArmRight;
		m_rightArmSprite.sortingOrder = -1;
		m_leftArmSprite.sprite = Template.m_spriteGrabbingArmLeft;
		m_leftArmSprite.sortingOrder = -1;
	}

	/// <summary>
	/// Template physics replaces the default, and a missing physics material falls back to the
	/// default one. In pachinko the circle collider takes the fixed 0.8 radius instead of the
	/// template's.
	/// </summary>
	private void InitPhysics()
	{
		m_currentPhysics = m_defaultPhysics;
		if (Template.Physics.NotNull())
		{
			m_currentPhysics = Template.Physics;
		}
		if (m_currentPhysics.m_physicsMat != null)
		{
			m_collision.sharedMaterial = m_currentPhysics.m_physicsMat;
		}
		else
		{
			m_collision.sharedMaterial = m_defaultPhysics.m_physicsMat;
		}
		CircleCollider2D circleCollider = m_collision as CircleCollider2D;
		if (circleCollider)
		{
			circleCollider.radius = (Game.State.PachinkoMode ? 0.8f : Template.m_collisionRadius);
		}
		m_gravity = 7f * m_currentPhysics.m_gravity;
		m_dragConnected = 0.9f * m_currentPhysics.m_dragConnected;
		m_dragGrabbing = 0.5f * m_currentPhysics.m_dragGrabbing;
		m_rigidbody.mass = m_currentPhysics.m_mass;
	}

	/// <summary>
	/// Face limbs attach to the face transform; other limbs attach to the body sprite's parent.
	/// </summary>
	protected Transform GetAttachTransform(bool attachToFace)
	{
		if (!attachToFace)
		{
			return m_bodySprite.transform.parent;
		}
		return m_face.transform;
	}

	protected Rigidbody2D GetAttachRigidBody(bool attachToFace)
	{
		if (!attachToFace)
		{
			return m_rigidbody;
		}
		return m_face.FaceBody;
	}

	/// <summary>
	/// Despawns existing limbs first so calling this again does not duplicate them. Hat limbs are
	/// skipped, limbs whose template parent is named "face" attach to the face body, and spawns
	/// that return null are not stored.
	/// </summary>
	protected void InitLimbs()
	{
		DespawnLimbs();
		for (int i = 0; i < Template.NumLimbs; i++)
		{
			CharacterTemplateLimb limb = Template.GetLimb(i);
			if (!limb.m_isHat)
			{
				bool attachToFace = limb.transform.parent.name == "face";
				Rigidbody2D attachRigidBody = GetAttachRigidBody(attachToFace);
				Transform attachTransform = GetAttachTransform(attachToFace);
				Limb spawnLimb = Game.CustomCharacters.SpawnLimb(attachRigidBody, attachTransform, limb);
				if (spawnLimb.NotNull())
				{
					m_limbsAdded.Add(spawnLimb);
				}
			}
		}
	}

	internal void SetShadowScaleMultiplier(float multiplier)
	{
		m_scaleMultiplier = multiplier;
	}

	public void DespawnPersistentParticles()
	{
		if (m_particlePersistent.NotNullOrDespawned())
		{
			m_particlePersistent.Despawn();
		}
		m_particlePersistent = null;
		if (m_rarePachinkoParticles.NotNullOrDespawned())
		{
			m_rarePachinkoParticles.Despawn();
		}
		m_rarePachinkoParticles = null;
	}

	/// <summary>
	/// Replaces any previous persistent particle. A non-looping effect is logged and discarded. A
	/// looping one is parented under the scaler's child so it follows squash, reset to unit scale
	/// and zero rotation, and put on the body's layer.
	/// </summary>
	private void CreatePersistentParticle()
	{
		if (m_particlePersistent.NotNullOrDespawned())
		{
			m_particlePersistent.Despawn();
		}
		m_particlePersistent = null;
		if (!Template.m_particlePersistent.IsNullOrEmpty())
		{
			m_particlePersistent = Game.Entities.SpawnParticle(Template.m_particlePersistent, Transform.position);
			if (m_particlePersistent.NotNull())
			{
				if (m_particlePersistent.Particle.NotNull() && !m_particlePersistent.Particle.main.loop)
				{
					Debug.LogError("Character particle " + Template.m_particlePersistent + " on " + Template.Id + "doesnt loop.");
					m_particlePersistent.Despawn();
					m_particlePersistent = null;
					return;
				}
				m_particlePersistent.Transform.SetParent(m_playerScaler.Child);
				m_particlePersistent.transform.SetLocalScale(1f);
				m_particlePersistent.transform.localRotation = Quaternion.identity;
				m_particlePersistent.transform.SetLayerOnAllChildren(m_bodySprite.gameObject.layer);
			}
		}
	}

	/// <summary>
	/// Setting SpecialMode to NORMAL first restores materials, collider, grabber and gravity. The
	/// start position is then captured, node state cleared, the rigidbody reset and the Player
	/// layer collisions turned back on.
	/// </summary>
	public void InitPlayer()
	{
		SpecialMode = SpecialModeType.NORMAL;
		m_rigidbody.interpolation = RigidbodyInterpolation2D.Interpolate;
		m_bonusHeadStartActive = false;
		m_lastGrabbedNode = null;
		m_forceJumping = false;
		m_isDead = false;
		m_regrabTimer = 0f;
		m_startPos = Transform.position;
		DetachFromNode();
		InitSessionCommon();
		EnableCollision(value: true);
	}

	/// <summary>
	/// Called with the pointer's world position while the grabber is pressed. It rejects the hold
	/// when the node is not grabbable, when a char-select or customise node is blocked by an
	/// existing player or by an unattached character, while the char-select row is moving, or while
	/// a squasher pushes this step. Otherwise it stores the raw and bounded drag target.
	/// </summary>
	public void OnGrabber(Vector2 mousePosWorld)
	{
		Game.Instance.OnCharacterTouch();
		if (IsAttached)
		{
			Vector2 nodePosition = m_node.Position;
			if (!m_node.IsGrabbable())
			{
				m_validClick = false;
				return;
			}
			if (m_node.Template.Id == "tplCharSelect" || m_node.Template.Id == "tplCustomize")
			{
				if (Game.Player.NotNullOrDespawned() && !Game.State.CustomMode)
				{
					m_validClick = false;
					return;
				}
				if (Game.State.CustomMode || Game.State.CharSelectMode)
				{
					if (Game.Entities.GetActiveEntities("characterCustom", out var activeEntities))
					{
						while (activeEntities.MoveNext())
						{
							CharacterBase customCharacter = activeEntities.Current as CharacterBase;
							if (!customCharacter.IsAttached)
							{
								m_validClick = false;
								return;
							}
						}
					}
					if (Game.Entities.GetActiveEntities("character", out activeEntities))
					{
						while (activeEntities.MoveNext())
						{
							CharacterBase character = activeEntities.Current as CharacterBase;
							if (!character.IsAttached)
							{
								m_validClick = false;
								return;
							}
						}
					}
					if (Game.Level.CharSelect.IsMoving())
					{
						m_validClick = false;
						return;
					}
				}
			}
			// Only on the first accepted frame of a hold outside play: title UI input is disabled
			// and normal mode may start a replay recording.
			if (!Game.State.IsPlaying && !m_validClick)
			{
				if (Game.State.NormalMode || Game.State.PrizeWheelMode)
				{
					Game.UI.DisableTitleButtons();
					if (Game.State.NormalMode && Replays.IsGameplayRecordingEnabled() && !Game.UI.InMenus)
					{
						Replays.StartRecording();
					}
				}
				else if (Game.State.DailyChallengeMode)
				{
					Game.UI.ChallengeTitle.DisableUIInput();
				}
			}
			if (m_squasherPushVector.HasValue)
			{
				m_validClick = false;
				return;
			}
			// The sorting layer is raised only when a hold begins, not on every drag frame.
			if (!m_validClick)
			{
				SetSortingLayer("PlayerPrimary");
			}
			m_validClick = true;
			m_trueClickPos = mousePosWorld;
			m_boundedClickPos = m_trueClickPos;
			// Past the left or right bound, y is moved along the line from node to pointer before
			// x is clamped. Node (0,0), pointer (-7.5,-2): ratio = 3.75 / -7.5 = -0.5, y = 0 -
			// (-2)(-0.5) = -1, giving (-3.75,-1) on that line.
			if (m_boundedClickPos.x < 0f - m_bounds)
			{
				float ratio = -(0f - m_bounds - nodePosition.x) / (m_boundedClickPos.x - nodePosition.x);
				m_boundedClickPos.y = nodePosition.y - (m_boundedClickPos.y - nodePosition.y) * ratio;
			}
			else if (m_boundedClickPos.x > m_bounds)
			{
				float ratio = -(m_bounds - nodePosition.x) / (m_boundedClickPos.x - nodePosition.x);
				m_boundedClickPos.y = nodePosition.y - (m_boundedClickPos.y - nodePosition.y) * ratio;
			}
			m_boundedClickPos.x = Mathf.Clamp(m_boundedClickPos.x, 0f - m_bounds, m_bounds);
			// Pachinko caps the target at 0.6 above the node. Its x is held between two lines
			// running from a pivot 1.2 above the node at 260 and 280 degrees, and that band widens
			// with the vertical gap to the pivot and is measured from x = 0.
			if (Game.State.PachinkoMode && m_node.NotNull())
			{
				float maxY = m_node.Transform.position.y + 0.6f;
				if (m_boundedClickPos.y > maxY)
				{
					m_boundedClickPos.y = maxY;
				}
				float pivotY = m_node.Transform.position.y + 1.2f;
				Vector2 leftLimitDir = 260f.DegreesToVector();
				float minX = (m_boundedClickPos.y - pivotY).Abs() * (leftLimitDir.x / leftLimitDir.y.Abs());
				if (m_boundedClickPos.x < minX)
				{
					m_boundedClickPos.x = minX;
				}
				Vector2 rightLimitDir = 280f.DegreesToVector();
				float maxX = (m_boundedClickPos.y - pivotY).Abs() * (rightLimitDir.x / rightLimitDir.y.Abs());
				if (m_boundedClickPos.x > maxX)
				{
					m_boundedClickPos.x = maxX;
				}
			}
			else if (Game.State.CharSelectMode && m_node.NotNull())
			{
				float maxY = m_node.Transform.position.y + 0.6f;
				if (m_boundedClickPos.y > maxY)
				{
					m_boundedClickPos.y = maxY;
				}
			}
		}
	}

	/// <summary>
	/// Outside pachinko, the pull is measured from node to release point; in pachinko it is
	/// measured to the body. The pull is divided by the scale, and only a pull above InputLower
	/// starts a jump. With InputLower 1 and a pull of 0.8, no jump happens: title input comes back
	/// and recording stops.
	/// </summary>
	public void OnGrabberRelease()
	{
		if (m_node.NotNullOrDespawned())
		{
			Vector2 releasePos = (!Game.State.PachinkoMode) ? ((Vector2)m_trueClickPos) : ((Vector2)m_transform.position);
			float pullDistance = Vector2.Distance(m_node.Transform.position, releasePos) / m_scaleMultiplier;
			if (m_validClick && pullDistance > m_jumpMapping.InputLower)
			{
				m_jumping = true;
			}
			// EVEN and odd sorting nodes get their layer back on release; NONE and PRIMARY nodes
			// keep whatever layer is set.
			if (m_node.GetSortingType() != GrabNode.SetSortingType.NONE && m_node.GetSortingType() != GrabNode.SetSortingType.PRIMARY)
			{
				SetSortingLayer((m_node.GetSortingType() == GrabNode.SetSortingType.EVEN) ? "Player" : "PlayerOdd");
			}
		}
		if (!Game.State.IsPlaying && !m_jumping)
		{
			if (Game.State.NormalMode || Game.State.PrizeWheelMode)
			{
				Game.UI.EnableTitleButtons();
				Replays.StopRecording();
			}
			else if (Game.State.DailyChallengeMode)
			{
				Game.UI.ChallengeTitle.EnableUIInput();
			}
		}
		m_validClick = false;
	}

	/// <summary>
	/// Push vectors are cleared before the step, so the collision-stay callbacks that Unity runs
	/// after this physics step start from empty. Twitch only moves an attached body.
	/// </summary>
	public void FixedUpdate()
	{
		m_squasherPushVector = null;
		m_nonSquasherPushVector = null;
		if (IsAttached)
		{
			m_twitchControl.ApplyTwitch(m_rigidbody);
		}
		UpdatePlayer();
	}

	/// <summary>
	/// Skips everything once dead. The face is updated only outside silhouette mode and for the
	/// player or an on-screen character.
	/// </summary>
	private void Update()
	{
		if (m_isDead)
		{
			return;
		}
		SetupArms();
		if (m_face.NotNull() && m_specialMode != SpecialModeType.SILLOUETTE && (IsPlayer || IsOnScreen()))
		{
			UpdateFace();
		}
		if (Template.m_specialMaterial == CharacterTemplate.SpecialMaterialEnum.CHAMELEON)
		{
			UpdateMaterialChameleon();
		}
		// Dislodge nudge for a slow free player in normal or daily-challenge mode: a squared speed
		// under 40 (about 6.3 units per second) for over 3 seconds gives an impulse of 8 units
		// sideways toward x = 0 and 16 up; any faster frame resets the timer.
		if (IsPlayer && (Game.State.NormalMode || Game.State.DailyChallengeMode) && !IsAttached)
		{
			if (m_rigidbody.velocity.sqrMagnitude < 40f)
			{
				m_dislogeNudgeTimer += Time.deltaTime;
				if (m_dislogeNudgeTimer > 3f)
				{
					m_rigidbody.AddForce(new Vector2(16f * Transform.position.x.Sign() * -0.5f, 16f), ForceMode2D.Impulse);
					m_dislogeNudgeTimer = 0f;
				}
			}
			else
			{
				m_dislogeNudgeTimer = 0f;
			}
		}
		if (!Game.LiveEvents.IsFrenzyActive())
		{
			Game.State.Score.SetHeight(base.transform.position.y);
		}
	}

	/// <summary>
	/// The timer counts down. When it crosses 1 second from above, a new hue 0.1 to 0.3 away in a
	/// random direction is picked and wrapped into 0 to 1. Over the final second, the three
	/// material colours are lerped toward targets from that hue with t rising from 0 to 1. Below
	/// zero, the timer restarts at 8 to 16 seconds.
	/// </summary>
	private static void UpdateMaterialChameleon()
	{
		bool wasAboveChangeTime = m_chameleonMaterialTimer > 1f;
		m_chameleonMaterialTimer -= Time.deltaTime;
		if (m_chameleonMaterialTimer <= 1f)
		{
			if (wasAboveChangeTime)
			{
				m_hueTarget += UnityEngine.Random.Range(0.1f, 0.3f) * ((!(UnityEngine.Random.value < 0.5f)) ? (-1f) : 1f);
				m_hueTarget = m_hueTarget.Wrap(0f, 1f);
			}
			float t = 1f - m_chameleonMaterialTimer / 1f;
			Material spriteMaterialChameleon = Game.Instance.SpriteMaterialChameleon;
			// The light colour works out to saturation 0.8 * 0.85 * 0.9 = 0.612 and value (1 + 0.1
			// + 0.12) * 0.7 + 0.2 = 1.054.
			Vector3 hsv = new Vector3(m_hueTarget, 0.8f, 1f);
			hsv.z += 0.1f + hsv.y * 0.15f;
			hsv.y *= 0.85f;
			Color colorLight = Color.HSVToRGB(hsv.x, hsv.y * 0.9f, hsv.z * 0.7f + 0.2f);
			hsv = UIColorPicker.TweakHue(hsv);
			Color colorMid = Color.HSVToRGB(hsv.x, hsv.y * 1.125f, hsv.z * 0.6f + 0.08f);
			hsv = UIColorPicker.TweakHue(hsv);
			Color colorDark = Color.HSVToRGB(hsv.x, hsv.y * 1.4f, hsv.z * 0.3f);
			spriteMaterialChameleon.SetColor("_ColorLight", spriteMaterialChameleon.GetColor("_ColorLight").LerpTo(colorLight, t));
			spriteMaterialChameleon.SetColor("_ColorMid", spriteMaterialChameleon.GetColor("_ColorMid").LerpTo(colorMid, t));
			spriteMaterialChameleon.SetColor("_ColorDark", spriteMaterialChameleon.GetColor("_ColorDark").LerpTo(colorDark, t));
			if (m_chameleonMaterialTimer < 0f)
			{
				m_chameleonMaterialTimer = UnityEngine.Random.Range(8f, 16f);
			}
		}
	}

	protected virtual void UpdateFace()
	{
		m_face.UpdateFace(m_twitchControl);
	}

	private bool IsOnScreen()
	{
		return m_forceOnScreen || Game.Camera.InBoundsPadded2D(Position, -1f);
	}

	/// <summary>
	/// The global vocalise flag must be on, and the character must be the player or attached to a
	/// node whose template allows vocalising.
	/// </summary>
	public bool IsAllowedToVocalise()
	{
		return ((m_node.NotNull() && !m_node.Template.m_preventCharacterFromVocalising) || IsPlayer) && Game.Instance.CharactersAllowedToVocalise;
	}

	public void ForceKill(bool effects)
	{
		Die(effects);
	}

	/// <summary>
	/// Builds velocity by hand each physics step, then writes back delta/dt so the rigidbody covers
	/// exactly the computed movement. Inside FixedUpdate, Time.deltaTime is the fixed step. Holding
	/// zeroes the carried velocity, a node that stops being grabbable detaches unless a forced jump
	/// is pending, and a pending jump replaces the velocity with DoJump's result.
	/// </summary>
	public void UpdatePlayer()
	{
		bool touchingState = true;
		if (m_regrabTimer > 0f)
		{
			m_regrabTimer -= Time.deltaTime;
		}
		Vector2 force = Vector2.zero;
		Vector2 newPos = m_rigidbody.transform.position;
		Vector2 velocity = m_rigidbody.velocity;
		// This reads the previous step's Touching value, because m_touching is reassigned just
		// after.
		if (Touching && IsAttached)
		{
			velocity = Vector2.zero;
		}
		m_touching = (m_validClick == touchingState);
		if (IsAttached)
		{
			Vector2 nodePos = m_node.Position;
			Vector2 toNode = nodePos - newPos;
			if (!m_node.Grabbable && !m_forceJumping)
			{
				Game.State.OnNodeDetach(this);
				DetachFromNode();
			}
			else
			{
				nodePos = m_node.Transform.position;
				if (m_jumping || m_forceJumping)
				{
					velocity = DoJump(m_forceJumping);
				}
				else if (IsAttached)
				{
					// Hanging spring: 40 times the offset to the node. Stretch is distance / scale
					// minus the 1.4 rest length, floored at -0.1, so a 2.4-unit hang at scale 1
					// gives stretch 1.
					force = toNode * 40f;
					float torque = (nodePos - newPos).ToDegrees() - 90f;
					float angle = torque;
					float stretch = Mathf.Max(Vector2.Distance(nodePos, newPos) / m_scaleMultiplier - 1.4f, -0.1f);
					torque = m_rigidbody.rotation.DegreesShortestArcTo(torque) * 60f;
					// While held, the spring adds 1200 times the gap to the bounded click, gravity
					// is off and rotation is stiffer. Carried velocity is dropped when the body is
					// further from the node than the click is. The squash is stretch * 0.15 *
					// factor + 0.05, for example 0.2 at stretch 1.
					if (m_touching)
					{
						m_rigidbody.angularDrag = 50f;
						torque *= 10f;
						float sqrMagnitude = toNode.sqrMagnitude;
						Vector2 clickToNode = m_boundedClickPos - nodePos;
						if (sqrMagnitude > clickToNode.sqrMagnitude)
						{
							velocity = Vector2.zero;
						}
						force += (m_boundedClickPos - newPos) * 1200f;
						m_playerScaler.Squash(angle, stretch * 0.15f * m_currentPhysics.m_stretchGrabbed + 0.05f, 0.5f, 0.9f);
						m_rigidbody.gravityScale = 0f;
					}
					else
					{
						m_rigidbody.angularDrag = 10f;
						float maxTorque = 6000f;
						torque = torque.Clamp(0f - maxTorque, maxTorque);
						m_rigidbody.gravityScale = m_gravity;
						m_playerScaler.Squash(angle, stretch * 0.05f * m_currentPhysics.m_stretchInFlight + 0.05f, m_currentPhysics.m_wobbleSpeed, m_currentPhysics.m_wobbleDampening);
					}
					m_rigidbody.AddTorque(torque * Time.deltaTime);
				}
			}
		}
		// Semi-implicit integration: velocity gains force * dt, and position advances by (v + a/2)
		// * dt. Drag is then applied per step as a multiplier (0.5 held, 0.9 hanging by default)
		// or the head-start curve replaces it.
		Vector2 acceleration = force * Time.deltaTime;
		velocity += acceleration;
		if (m_boostActive)
		{
			velocity = ApplyBoost(velocity);
		}
		if (IsAttached)
		{
			velocity = (m_touching ? (velocity * m_dragGrabbing) : (velocity * m_dragConnected));
		}
		else if (m_bonusHeadStartActive)
		{
			velocity = ApplyHeadStart(velocity);
		}
		newPos += (velocity + acceleration / 2f) * Time.deltaTime;
		// Movement past InputUpper from the node is pulled back onto that radius before the delta
		// is computed.
		newPos = LimitPullDistance(newPos);
		Vector2 delta = newPos - new Vector2(m_transform.position.x, m_transform.position.y);
		if (m_fallTarget.HasValue && !IsAttached)
		{
			Vector2 fallTarget = m_fallTarget.Value;
			delta.x = (fallTarget.x - m_transform.position.x) * 0.1f;
		}
		m_rigidbody.velocity = delta / Time.deltaTime;
		AddImpactSquash();
		// NON_INTERACTIVE characters more than 0.2 from their start point get a pull toward it,
		// plus random jitter that grows with distance.
		if (m_specialMode == SpecialModeType.NON_INTERACTIVE)
		{
			Vector2 toStart = m_startPos - m_transform.position.ToVector2();
			float distance = toStart.magnitude;
			if (distance > 0.2f)
			{
				m_rigidbody.AddForce(toStart + UnityEngine.Random.insideUnitCircle * distance);
			}
		}
		// Fires the falling expression once, on the step the free character's vertical velocity
		// turns negative in normal mode.
		if (!IsAttached && Game.State.NormalMode && m_rigidbody.velocity.y < 0f && m_velocityPrev.y >= 0f)
		{
			TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_FALLING);
		}
		m_velocityPrev = m_rigidbody.velocity;
	}

	/// <summary>
	/// Below the target height, vertical speed is forced to OutputUpper times 2 (2.8 for mega), and
	/// the launch sound plays each step. Above it, the bonus is consumed and collision restored
	/// while the bonus is active. Otherwise speed decays by 0.96 per step until the rigidbody's
	/// vertical speed is under 60, when level fill resumes and the head start ends.
	/// </summary>
	private Vector2 ApplyHeadStart(Vector2 velocity)
	{
		Vector2 position = Position;
		if (position.y > m_headStartHeight)
		{
			if (Game.Inventory.IsBonusActive(GameBonus.HEAD_START))
			{
				Game.Inventory.ConsumeBonus(GameBonus.HEAD_START, Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.INFINITE_BOOST));
				EnableCollision(value: true);
				if (m_particleHeadStart.NotNullOrDespawned() && m_particleHeadStart.Particle.isPlaying)
				{
					m_particleHeadStart.Particle.Stop();
					Game.UI.InGame.ShowBonusSlingText(visible: false);
					Game.UI.InGame.ShowMegaSling(visible: false);
				}
			}
			else
			{
				Vector2 currentVelocity = Velocity;
				if (currentVelocity.y.Abs() < 60f)
				{
					Game.Level.CommenceLevelFillPostHeadStart(Position.y);
					m_bonusHeadStartActive = false;
				}
				else
				{
					velocity *= 0.96f;
				}
			}
		}
		else if (m_bonusHeadStart)
		{
			velocity.y = m_jumpMapping.OutputUpper * 2.8f;
			Sound.Play("headStartLaunch");
		}
		else
		{
			velocity.y = m_jumpMapping.OutputUpper * 2f;
			Sound.Play("headStartLaunch");
		}
		return velocity;
	}

	/// <summary>
	/// DoBoost at y = 100 targets 150. Below 137.5 (a quarter of 50 short of the target) the
	/// character is detached and given vertical speed 70; between 137.5 and 150 it coasts; above
	/// 150 the boost stops.
	/// </summary>
	private Vector2 ApplyBoost(Vector2 velocity)
	{
		Vector3 position = base.transform.position;
		if (position.y > m_boostHeight)
		{
			StopBoosting();
		}
		else if (base.transform.position.y < m_boostHeight - m_boostDistance * 0.25f)
		{
			Game.State.OnNodeDetach(this);
			ForceDetach(false);
			velocity.y = 70f;
		}
		return velocity;
	}

	/// <summary>
	/// Stops the flame without despawning it, resumes level fill from the current height, restores
	/// Player collisions and clears the boost and blur flags.
	/// </summary>
	public void StopBoosting()
	{
		if (m_particleBooster.NotNullOrDespawned() && m_particleBooster.Particle.isPlaying)
		{
			m_particleBooster.Particle.Stop();
		}
		Game.Level.CommenceLevelFillPostHeadStart(Position.y);
		EnableCollision(value: true);
		m_boostActive = false;
		Game.State.AllowBlur = false;
	}

	/// <summary>
	/// Squash from the stored impact is relative speed / 150, clamped to 0.3, then scaled by the
	/// template, so 30 units per second gives 0.2. It is applied along the first contact normal
	/// only when airborne, and the stored collision is cleared either way.
	/// </summary>
	private void AddImpactSquash()
	{
		if (m_lastCollision != null)
		{
			if (!IsAttached)
			{
				float squash = m_lastCollision.relativeVelocity.magnitude / 150f;
				squash = Mathf.Clamp(squash, 0f, 0.3f);
				squash *= m_currentPhysics.m_squashImpact;
				m_playerScaler.Squash(m_lastCollision.contacts[0].normal.ToDegrees(), squash, m_currentPhysics.m_wobbleSpeed, m_currentPhysics.m_wobbleDampening);
			}
			m_lastCollision = null;
		}
	}

	/// <summary>
	/// Impact effects need the character not to be held, a relative speed above 5 and at least one
	/// contact. Volume is the normal component / 30, capped at 1, so 15 gives 0.5. Above 32 the big
	/// particle is used. A Death tag kills whatever the speed.
	/// </summary>
	public void OnCollisionEnter2D(Collision2D coll)
	{
		if (m_isDead || this.IsNullOrDespawned())
		{
			return;
		}
		if (!Touching && coll.relativeVelocity.magnitude > 5f && coll.contacts.Length > 0)
		{
			m_lastCollision = coll;
			float impact = Vector3.Dot(coll.contacts[0].normal, coll.relativeVelocity);
			Sound.Play(Template.m_soundImpact, Mathf.Min(impact / 30f, 1f));
			if (Template.m_shakeOnImpact > 0f)
			{
				Game.Camera.Shake.StartShake(impact * Template.m_shakeOnImpact * 0.01f, 1f / 30f, 0.4f, CameraShake.ShakeFade.LINEAR, CameraShake.ShakeMovement.COS);
			}
			TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_BUMPED);
			if (coll.relativeVelocity.magnitude > 32f)
			{
				Game.Entities.SpawnParticle(Template.m_particleImpactBig, coll.contacts[0].point);
			}
			else
			{
				Game.Entities.SpawnParticle(Template.m_particleImpactSmall, coll.contacts[0].point);
			}
		}
		if (coll.collider.CompareTag("Death"))
		{
			Die(withEffects: true, coll.gameObject);
		}
	}

	/// <summary>
	/// The node is captured before the template switch so the character can be reattached silently
	/// afterwards.
	/// </summary>
	public void EasterEggTransform(CharacterTemplate tpl)
	{
		GrabNode node = m_node;
		SwitchTemplate(tpl);
		if (node.NotNull())
		{
			ForceAttach(node);
		}
	}

	/// <summary>
	/// A DeathSquash contact records its normal and cancels the hold; any other contact records its
	/// normal. A later contact in the same step whose normal opposes the recorded one kills. Which
	/// vector gets set depends on the order in which contacts are reported within the step.
	/// </summary>
	public void OnCollisionStay2D(Collision2D coll)
	{
		if (m_isDead || this.IsNullOrDespawned()) {
			return;
		}
		if (m_squasherPushVector.HasValue && coll.contacts.NotNullOrEmpty() && TestSquash(coll.contacts[0].normal, m_squasherPushVector.Value))
		{
			ObstacleSquasher squasher = coll.gameObject.GetComponentInParent<ObstacleSquasher>();
			if (squasher)
			{
				squasher.OnPlayerKill();
			}
			Die(withEffects: true, coll.gameObject);
		}
		if (coll.collider.CompareTag("DeathSquash"))
		{
			if (m_nonSquasherPushVector.HasValue)
			{
				if (coll.contacts.NotNullOrEmpty() && TestSquash(coll.contacts[0].normal, m_nonSquasherPushVector.Value))
				{
					ObstacleSquasher squasher = coll.gameObject.GetComponentInParent<ObstacleSquasher>();
					if (squasher)
					{
						squasher.OnPlayerKill();
					}
					Die(withEffects: true, coll.gameObject);
				}
			}
			else if (coll.contacts.NotNullOrEmpty())
			{
				m_squasherPushVector = coll.contacts[0].normal;
				m_validClick = false;
			}
		}
		else if (coll.contacts.NotNullOrEmpty())
		{
			m_nonSquasherPushVector = coll.contacts[0].normal;
		}
	}

	/// <summary>
	/// Kills when the angle between normals is beyond about 101.5 degrees (dot below -0.2).
	/// Opposite normals (0,1) and (0,-1) give -1, and perpendicular ones give 0, which does not
	/// kill.
	/// </summary>
	private bool TestSquash(Vector2 normal1, Vector2 normal2)
	{
		float dot = Vector2.Dot(normal1, normal2);
		return dot < -0.2f;
	}

	/// <summary>
	/// Applies only while held or on a char-select node. Node (0,0), InputUpper 3, proposed
	/// position (0,-5) becomes (0,-3), projected back onto the circle.
	/// </summary>
	private Vector2 LimitPullDistance(Vector2 currentPos)
	{
		if (IsAttached && (Touching || m_node.Template.m_isCharSelectNode) && Vector2.Distance(currentPos, m_node.Transform.position) > m_jumpMapping.InputUpper)
		{
			Vector3 offset = m_node.Transform.position - new Vector3(currentPos.x, currentPos.y, 0f);
			offset = offset.normalized;
			offset *= m_jumpMapping.InputUpper;
			currentPos = m_node.Transform.position - offset;
		}
		return currentPos;
	}

	/// <summary>
	/// Swaps the sprite arms for grabbing limbs and forgets the last node position, so SetupArms
	/// stops.
	/// </summary>
	protected void HideArms()
	{
		m_leftArmSprite.gameObject.SetActive(false);
		m_rightArmSprite.gameObject.SetActive(false);
		for (int i = 0; i < m_limbsAdded.Count; i++)
		{
			if (m_limbsAdded[i].IsInUse && m_limbsAdded[i].IsGrabbingLimb)
			{
				m_limbsAdded[i].Show();
			}
		}
		m_lastGrabbedNodePos = null;
	}

	/// <summary>
	/// Reverse of HideArms: shows the sprite arms, hides grabbing limbs and resets the frame
	/// counter.
	/// </summary>
	protected void ShowArms()
	{
		m_attachedFrames = 0;
		m_leftArmSprite.gameObject.SetActive(true);
		m_rightArmSprite.gameObject.SetActive(true);
		for (int i = 0; i < m_limbsAdded.Count; i++)
		{
			if (m_limbsAdded[i].IsInUse && m_limbsAdded[i].IsGrabbingLimb)
			{
				m_limbsAdded[i].Hide();
			}
		}
	}

	/// <summary>
	/// After a detach, the arms keep reaching for the old node only while each frame is strictly
	/// closer than the last; the first frame that is not closer hides them.
	/// </summary>
	private void SetupArms()
	{
		if (!IsAttached && !m_lastGrabbedNodePos.HasValue)
		{
			return;
		}
		Vector2 armTarget;
		if (IsAttached)
		{
			armTarget = m_node.Position;
		}
		else
		{
			Vector2 toNode = m_lastGrabbedNodePos.Value - Position;
			float sqrMagnitude = toNode.sqrMagnitude;
			if (!(sqrMagnitude < m_lastGrabbedDistanceToNodeSqr))
			{
				HideArms();
				return;
			}
			armTarget = m_lastGrabbedNodePos.Value;
			m_lastGrabbedDistanceToNodeSqr = sqrMagnitude;
		}
		// Each arm sits at the node and splays ±10 degrees, less distance * 2 / scale up to 8. At
		// distance 2 and scale 1 the splay is ±6. Width is 1 / (0.1 * distance + 0.9), so distance
		// 3 gives about 0.83, and the right arm is mirrored by negative x scale.
		float angle = (armTarget - m_transform.position.ToVector2()).ToDegrees() - 90f;
		float distance = Vector2.Distance(armTarget, m_transform.position.ToVector2()) * 1f;
		float thickness = Mathf.Lerp(distance, 1f, 0.9f);
		m_leftArmSprite.transform.position = armTarget;
		m_leftArmSprite.transform.SetAbsoluteRotZ(angle - 10f + Mathf.Min(distance * 2f / m_scaleMultiplier, 8f));
		m_leftArmSprite.transform.SetLocalScale2D(new Vector2(1f / thickness, distance));
		m_rightArmSprite.transform.position = armTarget;
		m_rightArmSprite.transform.SetAbsoluteRotZ(angle + 10f - Mathf.Min(distance * 2f / m_scaleMultiplier, 8f));
		m_rightArmSprite.transform.SetLocalScale2D(new Vector2(-1f / thickness, distance));
		m_attachedFrames++;
	}

	/// <summary>
	/// A Cull trigger on an unattached character is a full death with effects only during play,
	/// past the start node, outside pachinko and the prize wheel; otherwise it is a silent death,
	/// which Die may turn into a respawn.
	/// </summary>
	public void OnTriggerStay2D(Collider2D other)
	{
		if (m_isDead || this.IsNullOrDespawned()) {
			return;
		}
		if (other.CompareTag("Cull") && !IsAttached)
		{
			if (Game.State.IsPlaying && m_hasGotPastStart && !Game.State.PachinkoMode && !Game.State.PrizeWheelMode)
			{
				Die(withEffects: true, other.gameObject);
			}
			else
			{
				Die(withEffects: false);
			}
		}
	}

	public void OnTriggerEnter2D(Collider2D other)
	{
		if (m_isDead || this.IsNullOrDespawned()) {
			return;
		}
		// The regrab lockout blocks only the node just left. Game.State.OnNodeAttach can veto the
		// grab, and the node is checked again afterwards in case that call despawned it.
		if (other.CompareTag("Grab"))
		{
			GrabNode grabNode = other.gameObject.GetComponentInParent<GrabNode>();
			if (grabNode.NotNullOrDespawned() && grabNode.Grabbable && !IsAttached && (!(m_regrabTimer > 0f) || grabNode.InstanceId != m_lastGrabbedNodeId) && Game.State.OnNodeAttach(this, grabNode) && grabNode.NotNullOrDespawned())
			{
				AttachToNode(grabNode);
			}
		}
		else if (other.CompareTag("Death"))
		{
			// Death triggers are ignored outside play and while boosting.
			if (Game.State.IsPlaying && !m_boostActive)
			{
				Die(withEffects: true, other.gameObject);
			}
		}
		else if (other.CompareTag(TagDefines.TRANSITION_TO_CHALLENGE) && Game.State.Transisioning == GameStateMachine.Transition.NONE)
		{
			Game.State.Transisioning = GameStateMachine.Transition.RIGHT;
			Game.UI.SwitchScreen(Game.UI.Title, Game.UI.ChallengeTitle, Game.UI.Title.SwitchToChallenge, true);
		}
		else if (other.CompareTag(TagDefines.TRANSITION_TO_MAIN) && Game.State.Transisioning == GameStateMachine.Transition.NONE)
		{
			Game.State.Transisioning = GameStateMachine.Transition.LEFT;
			Game.UI.SwitchScreen(Game.UI.ChallengeTitle, Game.UI.Title, Game.UI.ToTitle, true);
		}
	}

	/// <summary>
	/// Does nothing when unattached. It zeroes velocity, either uses up or just releases the node,
	/// and hides the arms at once rather than letting them trail.
	/// </summary>
	public void ForceDetach(bool useNode)
	{
		if (!IsAttached)
		{
			return;
		}
		m_rigidbody.velocity = Vector2.zero;
		if (useNode)
		{
			m_node.UseNode();
		}
		else
		{
			m_node.Detach();
		}
		DetachFromNode(forceHideArms: true);
	}

	internal void ForceAttach(GrabNode node)
	{
		AttachToNode(node, isSilent: true);
	}

	/// <summary>
	/// Entry point for every attach. The grabber is off on prize nodes, and its radius is smaller
	/// on start, char-select and customise nodes. Collision is disabled on char-select and prize
	/// nodes. Inertia becomes 0.6 times the template value with a floor of 0.4, so 0.5 gives 0.4.
	/// </summary>
	private void AttachToNode(GrabNode newNode, bool isSilent = false)
	{
		m_fallTarget = null;
		newNode.OnGrab(this);
		m_node = newNode;
		m_lastGrabbedNode = newNode;
		bool isCharSelectNode = newNode.Template.m_isCharSelectNode;
		bool isPrizeNode = newNode.Template.Id == "tplPrize";
		bool isCustomizeNode = newNode.Template.Id == "tplCustomize";
		if (isPrizeNode)
		{
			m_grabber.SetActive(active: false);
		}
		else
		{
			m_grabber.SetActive(IsInteractive());
			if (!isCharSelectNode && !IsOnStartNode() && !isCustomizeNode)
			{
				m_grabber.SetRadius(m_grabberRadiusPlayer);
			}
			else
			{
				m_grabber.SetRadius(m_grabberRadiusNonPlayer);
			}
		}
		// Only grabbing the start node clears the past-start flag, which Die uses to choose
		// between a real death and a respawn.
		if (newNode.Template.Id != "tplStart")
		{
			m_hasGotPastStart = true;
		}
		else
		{
			m_hasGotPastStart = false;
		}
		// Grabbing the same fast node again resets the streak, as does any other node. Achievement
		// reporting begins at 7 distinct fast nodes in a row and repeats on each further one. The
		// node id is saved last, so this compares with the previous node.
		if (newNode.Template.Id == "tplFast" && m_lastGrabbedNodeId != newNode.InstanceId)
		{
			m_consecutiveHardNodesGrabbed++;
			if (m_consecutiveHardNodesGrabbed >= 7)
			{
				GameServices.ReportAchievementCombined("ACHIEVEMENT_ID_FAST_NODES");
			}
		}
		else
		{
			m_consecutiveHardNodesGrabbed = 0;
		}
		m_collision.enabled = (!isCharSelectNode && !isPrizeNode);
		ShowArms();
		if (!isSilent)
		{
			Sound.Play(Template.m_soundGrab);
			if (!Template.m_particleGrabNode.IsNullOrEmpty())
			{
				Game.Entities.SpawnParticle(Template.m_particleGrabNode, newNode.Transform.position);
			}
		}
		if (m_specialMode != SpecialModeType.SILLOUETTE && newNode.GetSortingType() != GrabNode.SetSortingType.NONE)
		{
			if (newNode.GetSortingType() == GrabNode.SetSortingType.PRIMARY)
			{
				SetSortingLayer("PlayerPrimary");
			}
			else
			{
				SetSortingLayer((newNode.GetSortingType() == GrabNode.SetSortingType.EVEN) ? "Player" : "PlayerOdd");
			}
		}
		m_rigidbody.inertia = Mathf.Max(0.4f, m_currentPhysics.m_inertia * 0.6f);
		// Rare pachinko particles are spawned only on prize nodes and are despawned again by
		// DetachFromNode.
		if (!Template.m_particlePersistentPachinko.IsNullOrEmpty() && newNode.Template.Id == "tplPrize")
		{
			m_rarePachinkoParticles = Game.Entities.SpawnParticle(Template.m_particlePersistentPachinko, Position);
			if (m_rarePachinkoParticles.NotNullOrDespawned())
			{
				m_rarePachinkoParticles.Transform.SetParent(Transform);
			}
		}
		m_lastGrabbedNodeId = newNode.InstanceId;
	}

	private void SetSortingLayer(string layer)
	{
		m_transform.SetSortingLayerOnAllRenderers(layer);
		m_currentSortingLayer = layer;
	}

	/// <summary>
	/// With a live node, its position and distance are recorded so the arms can trail, and they are
	/// hidden only when forced. With no node, the arms are hidden. All grab, jump and physics state
	/// returns to free flight with the 0.12-second regrab lockout.
	/// </summary>
	private void DetachFromNode(bool forceHideArms = false)
	{
		if (m_node.NotNullOrDespawned())
		{
			m_lastGrabbedNodePos = m_node.Position;
			m_lastGrabbedDistanceToNodeSqr = (m_lastGrabbedNodePos.Value - Position).sqrMagnitude;
			if (forceHideArms)
			{
				HideArms();
			}
		}
		else
		{
			HideArms();
		}
		m_node = null;
		m_jumping = false;
		m_forceJumping = false;
		m_collision.enabled = true;
		m_rigidbody.inertia = m_currentPhysics.m_inertia;
		m_validClick = false;
		m_rigidbody.angularDrag = 1f;
		m_rigidbody.gravityScale = m_gravity;
		m_grabber.SetActive(active: false);
		m_regrabTimer = 0.12f;
		m_dislogeNudgeTimer = 0f;
		if (m_rarePachinkoParticles.NotNullOrDespawned())
		{
			m_rarePachinkoParticles.Despawn();
		}
		m_rarePachinkoParticles = null;
	}

	/// <summary>
	/// The face is updated straight away so the stimulus shows in the same frame.
	/// </summary>
	public void TriggerExpressionStimulus(CharacterDisposition.StimulusType stimulus, float fixTime = -1f)
	{
		m_face.TriggerStimulus(stimulus, fixTime);
		m_face.UpdateFace(m_twitchControl);
	}

	/// <summary>
	/// The persistent particle is unparented and stopped so its emitted particles can play out on
	/// their own, unless the template asks for immediate despawn; the reference is dropped either
	/// way.
	/// </summary>
	public override void OnDespawn()
	{
		DespawnAccessories();
		DespawnLimbs();
		if (m_particlePersistent.NotNullOrDespawned())
		{
			m_particlePersistent.Transform.SetParent(null);
			m_particlePersistent.Particle.Stop(withChildren: true);
			if (Template.m_despawnPersistentImmediately)
			{
				m_particlePersistent.Despawn();
			}
		}
		if (m_rarePachinkoParticles.NotNullOrDespawned())
		{
			m_rarePachinkoParticles.Despawn();
		}
		m_rarePachinkoParticles = null;
		m_particlePersistent = null;
		base.OnDespawn();
	}

	protected virtual void DespawnAccessories()
	{
	}

	/// <summary>
	/// Marks the character dead and reports it without detaching or any death effects.
	/// </summary>
	public void KillForFrenzy()
	{
		m_isDead = true;
		m_playerScaler.ReduceSquash();
		Game.UI.ResultsRender.SetPlayer(this);
		Game.State.OnPlayerDie(this, withEffects: false);
	}

	/// <summary>
	/// Nothing happens on the start node or when already dead. In menus, or for an unplayable
	/// char-select character, it only despawns. Death velocity is the previous step's, since the
	/// collision may already have changed the current one. Each state id then decides between a
	/// real death, a respawn via JumpToNode, or a despawn.
	/// </summary>
	private void Die(bool withEffects, GameObject killer = null)
	{
		if (IsOnStartNode() || m_isDead)
		{
			return;
		}
		if (Game.UI.InMenus || (Game.State.CharSelectMode && !Template.IsPlayable))
		{
			DespawnPlayer();
			return;
		}
		if (withEffects)
		{
			DoDeathEffects();
			m_properDeaths++;
		}
		ForceDetach(false);
		m_velocityDeath = m_velocityPrev;
		string stateId = Game.State.CurrentStateID;
		switch (stateId)
		{
			case "IN_GAME":
			case "CHALLENGE":
				// Before passing the start node, dying in these modes respawns below the start
				// node, and a randomly selected character first switches back to the
				// random-character template.
				if (m_hasGotPastStart)
				{
					m_isDead = true;
					m_playerScaler.ReduceSquash();
					if (UnityEngine.Random.Range(0f, 1f) < Template.m_chanceOfDeathPhotoTrigger)
					{
						TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_PHOTO);
					}
					Game.UI.ResultsRender.SetPlayer(this, killer);
					Game.State.OnPlayerDie(this, withEffects);
					if (stateId == "CHALLENGE")
					{
						DespawnPlayer();
					}
				}
				else
				{
					GrabNode startNode = Game.Level.GetStartNode();
					if (startNode.NotNullOrDespawned())
					{
						if (Game.Instance.HasRandomCharacterSelected())
						{
							SwitchTemplate(Game.Inventory.GetCharacterTemplate("magicOrb"));
						}
						JumpToNode(startNode, CharacterDefines.SpawnLocations.BELOW);
					}
					else
					{
						DespawnPlayer();
					}
					Replays.StopRecording();
				}
				break;
			case "LUCKY_SLING":
				{
					GrabNode respawnNode = m_hasGotPastStart ? m_lastGrabbedNode : Game.Level.GetStartNode();
					if (respawnNode.NotNullOrDespawned())
					{
						JumpToNode(respawnNode, CharacterDefines.SpawnLocations.BELOW);
					}
					else
					{
						DespawnPlayer();
					}
					Replays.StopRecording();
					break;
				}
			case "CUSTOMIZE":
				Game.State.OnPlayerDie(this, withEffects: false);
				break;
			case "PACHINKO":
				Game.State.OnPlayerDie(this, withEffects);
				DespawnPlayer();
				break;
			case "CHAR_SELECT":
				if (m_lastGrabbedNode.NotNullOrDespawned() && !m_lastGrabbedNode.IsGrabbed && m_lastGrabbedNode.Template.Id != "tplStart")
				{
					JumpToNode(m_lastGrabbedNode, CharacterDefines.SpawnLocations.BELOW);
				}
				else
				{
					DespawnPlayer();
				}
				break;
			default:
				Debug.LogError("Character.Die Unhandled Session Mode " + Game.State.CurrentStateID);
				break;
		}
	}

	/// <summary>
	/// A death below the camera's bottom edge is drawn at that edge with the fall sound. 16 gibs
	/// are sent out at 22.5-degree steps, with velocity rb / 40, or toward the centre and up after
	/// falling off screen (x = 2 gives (-0.5, 1)).
	/// </summary>
	private void DoDeathEffects()
	{
		float deathY = base.transform.position.y;
		bool fellOffScreen = false;
		if (Game.Camera.BoundSouth > deathY)
		{
			deathY = Game.Camera.BoundSouth;
			Sound.Play("deathFall");
			fellOffScreen = true;
		}
		Vector2 deathPos = new Vector2(base.transform.position.x, deathY);
		DoDeathParticle(deathPos);
		DoDeathSound();
		if (Template.m_gibs.NotNull())
		{
			Vector2 gibVelocity = m_rigidbody.velocity / 40f;
			if (fellOffScreen)
			{
				gibVelocity = new Vector2(-Position.x / 4f, 1f);
			}
			for (int i = 0; i < 16; i++)
			{
				Gib gib = Game.Entities.Spawn("gib", Template.m_gibs.Id, deathPos, Transform.rotation) as Gib;
				if (gib.NotNull())
				{
					gib.Send((360f * i / 16f).DegreesToVector(), gibVelocity);
				}
			}
		}
		Game.Camera.NudgeZoom.StartNudge(Position);
	}

	/// <summary>
	/// A live-event override particle takes priority. Chameleon deaths recolour the listed particle
	/// systems with the current shared light colour.
	/// </summary>
	public virtual void DoDeathParticle(Vector2 particlePos)
	{
		string particleName = Game.LiveEvents.GetDeathParticleEffectOverride();
		if (!particleName.IsNullOrEmpty())
		{
			Game.Entities.SpawnParticle(particleName, particlePos, null, "Death/");
			return;
		}
		particleName = Template.m_particleDeath;
		if (Template.m_specialMaterial != CharacterTemplate.SpecialMaterialEnum.CHAMELEON)
		{
			Game.Entities.SpawnParticle(particleName, particlePos, null, "Death/");
			return;
		}
		EntityParticle particle = Game.Entities.SpawnParticle(particleName, particlePos, null, "Death/");
		Color color = Game.Instance.SpriteMaterialChameleon.GetColor("_ColorLight");
		if (particle != null && particle.GetComponent<CustomParticleRecolour>())
		{
			CustomParticleRecolour recolour = particle.GetComponent<CustomParticleRecolour>();
			for (int i = 0; i < recolour.ParticlesToRecolor.Length; i++)
			{
				ParticleSystem.MainModule main = recolour.ParticlesToRecolor[i].main;
				main.startColor = color;
			}
		}
	}

	public virtual void DoDeathSound()
	{
		string soundName = Game.LiveEvents.GetDeathSoundOverride();
		if (soundName.IsNullOrEmpty())
		{
			soundName = Template.m_soundDie;
		}
		Sound.Play(soundName);
	}

	/// <summary>
	/// Extends the node, then places the character by spawn location. NODE attaches silently. BELOW
	/// jitters x on start nodes and launches upward at 40 to 60% of the mapping range with a random
	/// spin. LEFT and RIGHT launch sideways at 30%. The position is set last.
	/// </summary>
	public void JumpToNode(GrabNode node, CharacterDefines.SpawnLocations spawnLocation)
	{
		if (node.NotNullOrDespawned())
		{
			node.ExtendNode(true);
			Vector2 spawnPos = node.Transform.position;
			switch (spawnLocation)
			{
				case CharacterDefines.SpawnLocations.NODE:
					spawnPos += CharacterDefines.NODE;
					AttachToNode(node, isSilent: true);
					break;
				case CharacterDefines.SpawnLocations.BELOW:
					{
						spawnPos += CharacterDefines.BELOW;
						if (node.Template.name == "tplStart")
						{
							spawnPos.x += UnityEngine.Random.Range(-1.25f, 1.25f);
						}
						float jumpSpeed = m_jumpMapping.GetOutputFromNormalised(UnityEngine.Random.Range(0.4f, 0.6f));
						m_rigidbody.velocity = new Vector3(0f, jumpSpeed, 0f);
						m_rigidbody.rotation = UnityEngine.Random.Range(-180f, 180f);
						break;
					}
				case CharacterDefines.SpawnLocations.LEFT:
					spawnPos += CharacterDefines.LEFT;
					m_rigidbody.velocity = new Vector3(m_jumpMapping.GetOutputFromNormalised(0.3f), 0f, 0f);
					m_rigidbody.rotation = UnityEngine.Random.Range(-180f, 180f);
					break;
				case CharacterDefines.SpawnLocations.RIGHT:
					spawnPos += CharacterDefines.RIGHT;
					m_rigidbody.velocity = new Vector3(0f - m_jumpMapping.GetOutputFromNormalised(0.3f), 0f, 0f);
					m_rigidbody.rotation = UnityEngine.Random.Range(-180f, 180f);
					break;
			}
			Transform.position = spawnPos;
		}
	}

	public void DespawnPlayer()
	{
		Despawn();
		if (IsPlayer)
		{
			Game.Instance.SetPlayer(null);
		}
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Logs an error instead of activating a character that is no longer spawned.
	/// </summary>
	public void Show()
	{
		if (IsSpawned)
		{
			base.gameObject.SetActive(true);
		}
		else
		{
			Debug.LogError("Trying to Show a despawned player", this);
		}
	}

	/// <summary>
	/// Direction runs from the pull point to the node. Node (0,0), click (0,-3) at scale 1 gives
	/// direction (0,1) and speed GetOutput(3) times the template jump power; pachinko uses its own
	/// mapping without jump power.
	/// </summary>
	private Vector2 GetJumpVector()
	{
		Vector2 clickPos = (!Game.State.PachinkoMode) ? m_trueClickPos : m_transform.position;
		Vector2 jump = m_node.transform.position.ToVector2() - clickPos;
		float pullDistance = jump.magnitude / m_scaleMultiplier;
		jump = jump.normalized;
		if (Game.State.PachinkoMode)
		{
			jump *= m_jumpMappingPachinko.GetOutput(pullDistance);
		}
		else
		{
			jump *= m_jumpMapping.GetOutput(pullDistance) * m_currentPhysics.m_jumpPower;
		}
		return jump;
	}

	/// <summary>
	/// A forced jump aims up and toward x = 0: at x = 2 the direction is (-2,14) normalised, at 1.2
	/// times OutputUpper. On a node that cannot be detached, the flags clear but the character
	/// stays attached; the returned velocity is still applied and then damped this step.
	/// </summary>
	private Vector2 DoJump(bool forceJumpUp = false)
	{
		m_rigidbody.velocity = Vector2.zero;
		Vector2 jump = Vector2.zero;
		if (!forceJumpUp)
		{
			TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_SLUNG);
			jump = GetJumpVector();
		}
		else
		{
			jump.x = -Transform.position.x;
			jump.y = 14f;
			jump = jump.normalized * m_jumpMapping.OutputUpper * 1.2f;
		}
		if (Game.State.PachinkoMode)
		{
			Sound.Play("pachinkoLaunch");
		}
		Sound.Play(Template.m_soundSling);
		if (!Template.m_particleSling.IsNullOrEmpty())
		{
			EntityBase slingParticle = Game.Entities.SpawnParticle(Template.m_particleSling, Transform.position);
			if (slingParticle.NotNull())
			{
				slingParticle.Transform.SetParent(Transform);
			}
		}
		if (m_node.IsDetachable())
		{
			m_node.UseNode();
			Game.State.OnNodeDetach(this);
			DetachFromNode();
		}
		else
		{
			m_jumping = false;
			m_forceJumping = false;
		}
		return jump;
	}

	/// <summary>
	/// Shared reset for InitPlayer and InitSessionPlayer; it clears the node without hiding arms or
	/// restoring physics.
	/// </summary>
	private void InitSessionCommon()
	{
		m_rigidbody.velocity = Vector2.zero;
		m_rigidbody.rotation = 0f;
		m_validClick = false;
		m_jumping = false;
		m_playerScaler.Reset();
		m_node = null;
	}

	public void InitSessionPlayer(GrabNode node, CharacterDefines.SpawnLocations spawnLocation)
	{
		base.gameObject.SetActive(value: true);
		InitSessionCommon();
		JumpToNode(node, spawnLocation);
	}

	public void StartSession()
	{
	}

	public Vector2 GetRigidbodyVelocity()
	{
		return m_rigidbody.velocity;
	}

	/// <summary>
	/// Replaces the velocity outright and adds a short camera shake.
	/// </summary>
	public void Bump(Vector2 vel)
	{
		Game.Camera.Shake.StartShake(0.06f, 0.04f, 0.3f, CameraShake.ShakeFade.LINEAR, CameraShake.ShakeMovement.STEPPED);
		m_rigidbody.velocity = vel;
	}

	/// <summary>
	/// UpdatePlayer consumes this on the next step if attached; until then it also stops a
	/// no-longer-grabbable node from detaching the character.
	/// </summary>
	internal void ForceJumpUp()
	{
		m_forceJumping = true;
	}

	internal bool IsOnStartNode()
	{
		return m_node != null && m_node.Template.Id == "tplStart";
	}

	internal void OnWonInPachinko()
	{
		LeanTween.delayedCall(1f, DoCheer);
	}

	internal void OnSelected()
	{
		LeanTween.delayedCall(0.2f, DoCheer);
	}

	/// <summary>
	/// The check matters because the delayed calls can fire after the character has despawned.
	/// </summary>
	public void DoCheer()
	{
		if (this.NotNullOrDespawned())
		{
			TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_CHEER);
		}
	}

	internal Vector2 GetShadowScale()
	{
		return m_transform.localScale.ToVector2() * Template.m_shadowScale * m_scaleMultiplier;
	}

	/// <summary>
	/// Height is (80 + random 0 to 40) times any event multiplier; for example, 20 and 1.5 give
	/// 150. A Random.value above 0.7 (a 30% chance) adds 70 after the multiplier for the mega
	/// variant. Collision stays off until ApplyHeadStart turns it back on.
	/// </summary>
	internal void DoBonusHeadStart()
	{
		m_bonusHeadStartActive = true;
		m_bonusHeadStart = false;
		if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.BOOST_DISTANCE, out var distanceMultiplier))
		{
			m_headStartHeight = (m_headStartStandardHeight + UnityEngine.Random.Range(0f, m_headStartVariation)) * distanceMultiplier;
			Game.UI.InGame.ShowBonusSlingText(visible: true);
		}
		else
		{
			m_headStartHeight = m_headStartStandardHeight + UnityEngine.Random.Range(0f, m_headStartVariation);
		}
		EnableCollision(value: false);
		Game.Camera.SetCollisionGame();
		if (UnityEngine.Random.value > 0.7f)
		{
			m_headStartHeight += m_headStartBonusHeight;
			m_bonusHeadStart = true;
			Game.Camera.Shake.StartShake(0.2f, 1f / 30f, 2.5f, CameraShake.ShakeFade.LINEAR, CameraShake.ShakeMovement.STEPPED);
			m_particleHeadStart = Game.Entities.SpawnParticle(ParticleDefines.HEAD_START_BONUS_FLAME, Position);
			if (m_particleHeadStart.NotNull())
			{
				m_particleHeadStart.Transform.SetParent(Transform);
			}
			Sound.Play("megaSling");
			Game.UI.InGame.ShowBonusSlingText(visible: false);
			Game.UI.InGame.ShowMegaSling(visible: true);
			GameServices.ReportAchievementCombined("ACHIEVEMENT_ID_MEGA_SLING");
		}
		else
		{
			Game.Camera.Shake.StartShake(0.1f, 0.04f, 2.5f, CameraShake.ShakeFade.LINEAR, CameraShake.ShakeMovement.STEPPED);
			m_particleHeadStart = Game.Entities.SpawnParticle(ParticleDefines.HEAD_START_FLAME, Position);
			if (m_particleHeadStart.NotNull())
			{
				m_particleHeadStart.Transform.SetParent(Transform);
			}
		}
	}

	/// <summary>
	/// Returns the node distance normalised by the jump mapping, without dividing by the scale; it
	/// is 0 when unattached.
	/// </summary>
	internal float GetStretchFactor()
	{
		if (IsAttached)
		{
			Vector2 offset = m_node.Position - Position;
			float distance = offset.magnitude;
			return m_jumpMapping.Normalise(distance);
		}
		return 0f;
	}

	internal void OnPhotoTaken()
	{
		if (UnityEngine.Random.Range(0f, 1f) < Template.m_chanceOfPhotoTrigger)
		{
			TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_PHOTO);
		}
	}

	/// <summary>
	/// For a random-character selection and a sling that passes ShouldTriggerStartGameActions, it
	/// plays the death burst, adds a trail, switches to a random unlocked template and hat, and
	/// cheers later. The template in use after any switch is stored as last used.
	/// </summary>
	public void OnStartingSling()
	{
		if (Game.Instance.HasRandomCharacterSelected() && ShouldTriggerStartGameActions())
		{
			DoDeathEffects();
			EntityParticle entityParticle = Game.Entities.SpawnParticle(ParticleDefines.MAGIC_ORB_TRAIL, base.transform.position);
			if (entityParticle != null)
			{
				entityParticle.transform.parent = base.transform;
			}
			CharacterTemplate randomUnlocked = Game.Inventory.GetRandomUnlocked();
			SwitchTemplate(randomUnlocked);
			EquipHat(Game.Inventory.GetRandomUnlockedHatIncludingNoHat(Template));
			LeanTween.delayedCall(0.35f, DoCheer);
		}
		Game.Inventory.SetLastUsedCharacter(Template);
	}

	public static void PlayerSeasonalTransform(string character)
	{
		Game.SwitchPlayerCharacter(Game.Entities.GetTemplate<CharacterTemplate>("character", character));
		Game.Instance.SetSelectedCharacter(character);
		Game.Instance.SlowMoEffect.DoSloMo(SlowMoDefines.SEASONAL_TRANSFORM);
		if (Game.Player != null)
		{
			EntityParticle entityParticle = Game.Entities.SpawnParticle("revive", Game.Player.Position);
			if (entityParticle.NotNullOrDespawned())
			{
				entityParticle.Transform.SetParent(Game.Player.Transform);
			}
		}
	}

	/// <summary>
	/// Hat hooks do nothing here. Because GetHat returns NONE, OnThemeChanged in this class only
	/// applies an override for themes whose hat is NONE.
	/// </summary>
	internal virtual void GotHat(HatDefines.HatId hat)
	{
	}

	public virtual void EquipNextHat()
	{
	}

	public virtual void EquipHat(HatDefines.HatId hat)
	{
	}

	public virtual HatDefines.HatId GetHat()
	{
		return HatDefines.HatId.NONE;
	}

	/// <summary>
	/// The theme's disposition override is used only when the equipped hat matches the theme hat;
	/// otherwise it is cleared. Twitch is cancelled in both cases.
	/// </summary>
	internal void OnThemeChanged(ThemeTemplate theme)
	{
		if (GetHat() == theme.ThemeHat && theme.DispositionOverride.NotNull())
		{
			m_face.SetDispositionOverride(theme.DispositionOverride);
		}
		else
		{
			m_face.SetDispositionOverride(null);
		}
		m_twitchControl.Cancel();
	}

	/// <summary>
	/// Refused on a finish node or when dead. The flame spawns only when not already boosting, so a
	/// repeat boost raises the target to 50 above the current height without a second flame. Level
	/// fill stays paused until StopBoosting.
	/// </summary>
	internal void DoBoost()
	{
		if (m_node != null && m_node.Template.name == "tplFinish")
		{
			return;
		}
		if (m_isDead)
		{
			return;
		}
		if (!m_boostActive)
		{
			m_particleBooster = Game.Entities.SpawnParticle(ParticleDefines.BOOSTER_FLAME, Position);
			if (m_particleBooster.NotNull())
			{
				m_particleBooster.Transform.SetParent(Transform);
			}
		}
		m_boostHeight = base.transform.position.y + m_boostDistance;
		Game.State.OnNodeDetach(this);
		ForceDetach(false);
		EnableCollision(value: false);
		m_boostActive = true;
		Game.State.AllowBlur = true;
		Rigidbody.velocity = Vector2.zero;
		Sound.Play("booster");
		TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_CHEER);
		Game.Camera.Shake.StartShake(0.15f, 0.03f, 1f, CameraShake.ShakeFade.LINEAR, CameraShake.ShakeMovement.STEPPED);
		Game.Level.PauseLevelFill();
	}

	/// <summary>
	/// Changes the global layer collision matrix, so it affects every object on the Player layer.
	/// Bounds are only ignored when asked, but re-enabling always restores them.
	/// </summary>
	public void EnableCollision(bool value, bool affectBoundsCollision = false)
	{
		if (value)
		{
			Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Death"), ignore: false);
			Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Level"), ignore: false);
			Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("GrabNode"), ignore: false);
			Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Bounds"), ignore: false);
		}
		else
		{
			Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Death"));
			Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Level"));
			Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("GrabNode"));
			if (affectBoundsCollision)
			{
				Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Bounds"));
			}
		}
	}

	internal bool IsOnFinishNode()
	{
		return m_node != null && m_node.Template.name == "tplFinish";
	}

	internal void SetUpHatForLocal()
	{
		HatDefines.HatId hat = HatDefines.HatId.NONE;
		hat = Game.Inventory.GetHatEquipped(Template);
		EquipHat(hat);
	}

	/// <summary>
	/// Ignores bounds as well, so the dropped character can fall out of the level.
	/// </summary>
	internal void Drop()
	{
		EnableCollision(value: false, affectBoundsCollision: true);
		ForceDetach(useNode: false);
		Sound.Play("uiButtonPop");
	}

	/// <summary>
	/// With no node it returns true. Otherwise the node-minus-click offset must be at least half
	/// the mapping range and point between 67 and 112 degrees.
	/// </summary>
	internal bool ShouldTriggerStartGameActions()
	{
		if (m_node.NotNull())
		{
			Vector2 offset = m_node.Position - m_trueClickPos.ToVector2();
			float stretch = m_jumpMapping.Normalise(offset.magnitude);
			float angle = offset.ToDegrees();
			if (stretch < 0.5f || angle < 67f || angle > 112f)
			{
				return false;
			}
		}
		return true;
	}

	internal float GetScaleMultiplier()
	{
		return m_scaleMultiplier;
	}

	/// <summary>
	/// Despawns every spawned limb and empties the list.
	/// </summary>
	protected void DespawnLimbs()
	{
		for (int i = 0; i < m_limbsAdded.Count; i++)
		{
			m_limbsAdded[i].Despawn();
		}
		m_limbsAdded.Clear();
	}

	/// <summary>
	/// Strings starting acc or hat pick a fixed template by hash modulo list length, so the same
	/// prize always gives the same character. Any other string is used as the template id itself.
	/// </summary>
	internal static CharacterBase SpawnCharacterFromPrizeString(string prize, Vector3 pos)
	{
		CharacterBase characterBase = null;
		if (prize.ComparePrefix("acc"))
		{
			int index = Utils.StringToHash(prize).Abs() % CharacterTemplate.TEMPLATE_CUSTOM_ACCESSORY_PRIZES.Length;
			characterBase = Game.SpawnCharacter(CharacterTemplate.TEMPLATE_CUSTOM_ACCESSORY_PRIZES[index], pos);
		}
		else if (prize.ComparePrefix("hat"))
		{
			int index = Utils.StringToHash(prize).Abs() % CharacterTemplate.TEMPLATE_CUSTOM_HAT_PRIZES.Length;
			characterBase = Game.SpawnCharacter(CharacterTemplate.TEMPLATE_CUSTOM_HAT_PRIZES[index], pos);
		}
		else
		{
			characterBase = Game.SpawnCharacter(prize, pos);
		}
		return characterBase;
	}

	/// <summary>
	/// Toggles only the renderers, separately from the active state that ShowArms and HideArms
	/// control.
	/// </summary>
	internal void SetGrabbersVisible(bool visible)
	{
		m_leftArmSprite.enabled = visible;
		m_rightArmSprite.enabled = visible;
	}
}

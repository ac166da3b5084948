/*
 * Abstract, edit-mode marker for a spot in a level chunk where an entity can be spawned;
 * subclasses implement Spawn and report a value range through GetValueMin/GetValueMax. Subclasses
 * choose a position with GetPosInRange, which draws from the seeded MTRandom, or with
 * GetPosInRangeNonDeterministic. They then call SpawnLevelEnt, which mirrors the position, creates
 * the entity and parents it under the level container. It also links the entity back to this
 * placeholder and, when the first movement wave moves, adds a circular or linear track decoration.
 */
using UnityEngine;

[ExecuteInEditMode]
public abstract class LevelPlaceholder : MonoBehaviour
{
	/// <summary>
	/// Full width and height of the spawn box, centred on the placeholder; (4, 2) gives x offsets
	/// in [-2, 2] and y offsets in [-1, 1].
	/// </summary>
	[SerializeField] protected Vector2 m_range = Vector2.zero;
	[SerializeField] protected float m_chanceOfSpawn = 1.0f;

	[SerializeField] private PeriodicMovement m_moveParams;

	[SerializeField] private float m_syncOffset;

	[SerializeField] private bool m_dontMakeTracks = false;

	protected SpriteRenderer m_spriteRen;

	public abstract float GetValueMin();
	public abstract float GetValueMax();

	// Spawns the level entity
	public abstract float Spawn(
		Vector2 chunkPos,
		bool mirrored,
		float maxPoints,
		MTRandom randomGenny);

	public float ChanceOfSpawn
	{
		get { return m_chanceOfSpawn; }
	}

	internal void SetMovement(PeriodicMovementDefinition moveDef)
	{
		m_moveParams = moveDef.Movement;
	}

	public float SyncOffset
	{
		get { return m_syncOffset; }
	}

	public PeriodicMovement MoveParams
	{
		get { return m_moveParams; }
	}

	// Use this for initialization
	void Start()
	{
		// Cached on Start; it stays null until Start has run or when no SpriteRenderer is
		// attached.
		m_spriteRen = GetComponent<SpriteRenderer>();
	}

	// Update is called once per frame
	void Update()
	{
	}

	// Draws a box representing the growth area
	public virtual void OnDrawGizmos()
	{
		// m_range is defined in global space always as it's a lot easier to deal with
		Gizmos.color = new Color32(200, 255, 255, 255);
		Gizmos.DrawWireCube(transform.position, m_range.ToVector3());

		Gizmos.DrawWireSphere(transform.position, 0.2f);

		Gizmos.color = new Color32(200, 255, 150, 255);
		// Short line along transform.right shows which way the placeholder faces; its rotation is
		// also the spawn rotation.
		Gizmos.DrawLine(transform.position, transform.position + transform.right * 2);
	}

	protected Vector2 GetPosInRange(MTRandom randomGenny)
	{
		// Draws x before y from the seeded generator, so each call uses two values; reordering the
		// draws would change every later seeded result.
		return transform.localPosition.ToVector2() + new Vector2((randomGenny.value() - 0.5f) * m_range.x, (randomGenny.value() - 0.5f) * m_range.y);
	}

	// Used for things like coins that we don't want to link to grow seeds
	protected Vector2 GetPosInRangeNonDeterministic()
	{
		// Uses UnityEngine.Random, so the seeded MTRandom sequence is not advanced.
		return transform.localPosition.ToVector2() + new Vector2((UnityEngine.Random.value - 0.5f) * m_range.x, (UnityEngine.Random.value - 0.5f) * m_range.y);
	}

	protected LevelEntity SpawnLevelEnt(
			string entityId,
			string template,
			Vector3 pos,
			bool mirrored)
	{
		// Mirroring obviously gets messed up with local positions, so we harcode x position
		pos.x *= (mirrored ? -1f : 1f);

		EntityBase entity = Game.Entities.Spawn(entityId, template, pos, transform.localRotation);
		LevelEntity levelEnt = entity as LevelEntity;

		// Entities that are not LevelEntity are left unparented with no track, and null is
		// returned.
		if (levelEnt)
		{
			levelEnt.Transform.parent = Game.Level.LevelEntityContainer;
			levelEnt.SetMirrored(mirrored);
			levelEnt.SetSpawnPlaceholder(this);

			string trackId = null;
			string trackTemplate = null;

			// Only wave 0 decides the track, and the track is placed at the entity's mirrored
			// spawn position.
			PeriodicMovement.Wave movement = MoveParams.GetMovement(0);
			if (!m_dontMakeTracks && movement.NotNull())
			{
				if (movement.IsCircularMoving())
				{
					trackId = "trackCircular";
					trackTemplate = null;
					LevelDecorationCircle track = Game.Entities.Spawn(trackId, trackTemplate, pos) as LevelDecorationCircle;
					if (track)
					{
						track.Transform.parent = Game.Level.LevelEntityContainer;
						track.LinkToLevelEnt(levelEnt);
					}
				}
				else if (movement.IsLinearMoving())
				{
					trackId = "trackLinear";
					trackTemplate = levelEnt is GrabNode ? @"trackLinearNode" : @"trackLinearTrack";

					Vector2 offset = movement.Offset;
					// Flips the offset to match the entity's mirroring; its angle then sets the
					// track rotation and its length the track size.
					offset.x *= levelEnt.Mirroring;

					LevelDecorationTrack track = Game.Entities.Spawn(trackId, trackTemplate, pos, Quaternion.Euler(new Vector3(0, 0, offset.ToDegrees()))) as LevelDecorationTrack;
					if (track)
					{
						track.Transform.parent = Game.Level.LevelEntityContainer;

						track.SetUp(offset.magnitude, movement.Centered);
					}
				}
			}
		}

		return levelEnt;
	}
}

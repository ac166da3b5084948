/*
 * Drives a single pooled gib fragment using its template's settings: physics gibs simply fly from
 * the velocity Send gives them, sticky gibs freeze on their first collision, and splat gibs are
 * placed directly at a raycast hit or range end and appear after a distance-based delay. After
 * splatting, a splat gib scales up to its target size, later shrinks away, and every gib despawns
 * once its template lifetime has passed since spawn.
 */
using UnityEngine;

public class Gib : EntityTemplated<GibTemplate>
{
	private SpriteRenderer m_sprite;
	private Rigidbody2D m_body;
	private Collider2D m_col;
	private bool m_hasSplat = false;

	private float m_delay = 0;
	private int m_levelMask = 0;
	private float m_ticker = 0;
	private float m_targetScale = 0;

	private const float SPLAT_SCALE_TIME = 0.2f;
	private const float FADE_TIME = 1.0f;
	private const float SPLAT_TIME = 0.1f;

	void Awake()
	{
		m_sprite = gameObject.GetComponent<SpriteRenderer>();
		m_body = gameObject.GetComponent<Rigidbody2D>();
		m_col = gameObject.GetComponent<Collider2D>();
		// Gibs only raycast against the Level and Bounds layers.
		m_levelMask = LayerMask.GetMask("Level", "Bounds");
	}

	/// <summary>
	/// Resets every per-spawn value because instances are reused; splat gibs start kinematic,
	/// collider off and at zero scale so they stay invisible until Send and Splat.
	/// </summary>
	public override bool InitTemplate()
	{
		m_body.gravityScale = 1;
		m_body.mass = Template.m_mass;
		m_sprite.sprite = Template.m_sprite;
		m_hasSplat = false;
		m_body.isKinematic = false;
		m_body.velocity = Vector2.zero;
		m_delay = 0;
		m_ticker = 0;
		m_targetScale = 1;

		m_sprite.color = Template.m_color;

		if (Template.m_moveType == GibTemplate.MoveType.SPLAT)
		{
			m_body.isKinematic = true;
			m_col.enabled = false;
			Transform.SetLocalScale(0);
		}
		else
		{
			Transform.SetLocalScale(1);
		}
		
		// m_randomRotation scales the angle range; at 1 the gib gets any angle in -180 to 180
		// degrees, at 0 none.
		Transform.SetLocalRotZ(Random.Range(-180.0f * Template.m_randomRotation, 
			180.0f * Template.m_randomRotation));

		// Shared counter on the template; as this runs after the splat branch, it decides the
		// collider for every move type, enabling it on every second spawn.
		Template.m_spawnNum++;
		m_col.enabled = Template.m_spawnNum % 2 == 0;
		return true;
	}

	void Update()
	{
		if (Time.timeSinceLevelLoad - Template.m_lifeTime > SpawnTime)
		{
			Despawn();
			return;
		}

		if (Template.m_moveType == GibTemplate.MoveType.SPLAT)
		{
			// With the default 3 s lifetime the fade starts 2 s after the splat; at 2.5 s the
			// scale is halfway from target to zero.
			float fadeStart = Template.m_lifeTime - FADE_TIME;
			//do slide thing
			if (!m_hasSplat)
			{
				if (Time.timeSinceLevelLoad > SpawnTime + m_delay)
					Splat();
			}
			else
			{
				m_ticker += Time.deltaTime;
				if (m_ticker < SPLAT_SCALE_TIME)
				{
					Transform.SetLocalScale(m_targetScale * (m_ticker / SPLAT_SCALE_TIME).ClampToCeiling(1));
				}
				else if (m_ticker > fadeStart)
				{
					Transform.SetLocalScale(m_targetScale.Lerp(0, ((m_ticker - fadeStart) / FADE_TIME).ClampToFloor(0)));
				}
			}
		}
	}

	//applies a directional 'force' and range-stuff
	public void Send(Vector2 direction, Vector2 inheritedVelocity)
	{
		// Splat gibs move instantly: the random spread gives a range, and the farther they land,
		// the longer the delay before splatting. Example: a hit at distance 2 with a spread
		// maximum of 4 gives 2/4 × 0.1 = 0.05 s.
		if (Template.m_moveType == GibTemplate.MoveType.SPLAT)
		{
			float t = UnityEngine.Random.Range(0.0f, 1.0f);
			float range = Template.m_spread.GetValue(t);

			Vector2 splatVec = direction + (inheritedVelocity * Template.m_velocityInherit);

			RaycastHit2D hit = Physics2D.Raycast(Position, splatVec, range, m_levelMask);
			if (hit.collider != null)
			{
				Transform.position = hit.point;
				m_delay = (hit.distance / Template.m_spread.Max) * SPLAT_TIME;
			}
			else
			{
				Vector2 dv = splatVec * range;
				Transform.position = Transform.position.ToVector2() + dv;
				m_delay = dv.magnitude / Template.m_spread.Max * SPLAT_TIME;
			}

			m_targetScale = Template.m_distanceToScale.GetOutput(range);
			if (Template.m_scaleVariation > 0)
			{
				// Adds up to m_scaleVariation of the size; with 0.4 a gib ends between 1.0 and 1.4
				// times the target from the curve.
				m_targetScale += m_targetScale * UnityEngine.Random.Range(0, Template.m_scaleVariation);
			}
		}
		else
		{
			m_body.velocity = direction;
		}
	}

	/// <summary>
	/// Only sticky physics gibs react to collisions, and only on the first one before they have
	/// splatted.
	/// </summary>
	public void OnCollisionEnter2D(Collision2D collision)
	{
		if (!m_hasSplat && Template.m_moveType == GibTemplate.MoveType.PHYSICS_STICKY)
		{
			m_body.velocity = Vector2.zero;
			m_body.angularVelocity = 0;
			m_body.gravityScale = 0;
			Splat();
		}
	}

	void Splat()
	{
		m_sprite.sprite = Template.m_sprite;
		m_body.isKinematic = true;
		m_hasSplat = true;
	}
}

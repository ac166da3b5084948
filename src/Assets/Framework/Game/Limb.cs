/*
 * A pooled character limb that builds its sprites from a CharacterTemplateLimb and animates them
 * each frame in one of two motion modes. OnAllocate caches the rigidbody, the joint and a new
 * child transform that holds the sprites, so it must run before InitTemplate. InitTemplate places
 * the limb, picks a randomized joint length and spawns sprites under that holder, or deactivates
 * the limb when given null. In PHYSICS mode Update turns the sprites toward the jointed rigidbody;
 * in STIFF mode the rigidbody is deactivated and a damped point chasing a target below the limb
 * drives sprite rotation and offset.
 */
using UnityEngine;


public class Limb : EntityBase
{
	private DistanceJoint2D m_joint = null;
	private Rigidbody2D m_rigidbody = null;
	public DistanceJoint2D Joint { get { return m_joint; } }
	private Transform m_transformRigidbody;
	private Transform m_transformSprite;
	private float m_baseSpriteAngle;
	private CharacterTemplateLimb m_template = null;
	private Vector2 m_baseSpriteLocalPos = Vector2.zero;

	public bool IsGrabbingLimb { get { return m_template.NotNull() && m_template.m_isGrabbing; } }
	/// <summary>
	/// True whenever any template is assigned, including non-grabbing ones.
	/// </summary>
	public bool IsInUse { get { return m_template.NotNull(); } }

	public void Show() { base.gameObject.SetActive(true); }
	public void Hide() { base.gameObject.SetActive(false); }

	public override void OnAllocate()
	{
		base.OnAllocate();
		// Sprite holder; every spawned sprite is parented here, so it alone is swept on despawn.
		m_transformSprite = (new GameObject("transform")).transform;
		m_transformSprite.SetParent(this.transform);
		m_rigidbody = GetComponentInChildren<Rigidbody2D>();
		m_joint = GetComponentInChildren<DistanceJoint2D>();
		m_transformRigidbody = m_rigidbody.transform;
		m_transform = this.transform;
	}

	public void DespawnSubSprites()
	{
		RecursiveDespawnSprites(m_transformSprite);
	}

	public void InitTemplate(CharacterTemplateLimb limbTemplate)
	{
		// Clears sprites from any earlier template first, so re-initializing a pooled limb does
		// not stack sprites.
		DespawnSubSprites();
		m_template = limbTemplate;
		if(limbTemplate.NotNull())
		{
			gameObject.SetActive(true);
			m_transform.localPosition = limbTemplate.PositionJoint;
			m_transform.localRotation = limbTemplate.transform.localRotation;
			transform.SetLocalScale(1f);
			// Randomizes length by up to 20% either way; an m_length of 2 gives a distance from
			// 1.6 to 2.4.
			float dist = limbTemplate.m_length * Random.Range(0.8f, 1.2f);
			// Starts the rigidbody exactly the joint distance below the joint point along local
			// -y, so the joint begins at rest.
			m_transformRigidbody.localPosition = (limbTemplate.PositionJoint + new Vector2(0f, -dist)).ToVector3();
			m_joint.connectedAnchor = transform.localPosition;
			m_joint.distance = dist;

			for(int i = 0; i < limbTemplate.Sprites.Length; ++i)
			{
				// Only the first sprite's pose is copied onto the holder, and the stored position
				// is the rest offset used by STIFF mode.
				if(i == 0)
				{
					m_transformSprite.localPosition = limbTemplate.Sprites[i].Transform.localPosition;
					m_transformSprite.localRotation = limbTemplate.Sprites[i].Transform.localRotation;
					m_baseSpriteLocalPos = m_transformSprite.localPosition;
				}
				CharacterSprite spr = Game.CustomCharacters.SpawnSprite(m_transformSprite, limbTemplate.Sprites[i]);
				spr.gameObject.layer = LayerMask.NameToLayer("Player");
			}

			if(m_template.m_motionType == CharacterTemplateLimb.MotionType.PHYSICS)
			{
				m_rigidbody.gameObject.SetActive(true);
			}
			else if(m_template.m_motionType == CharacterTemplateLimb.MotionType.STIFF)
			{
				m_rigidbody.gameObject.SetActive(false);
				// Starting the mover on its target avoids an initial swing.
				m_stiffLimbMoverPos = GetStiffLimbTarget();
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public override void OnDespawn()
	{
		DespawnSubSprites();
		m_template = null;
		base.OnDespawn();
	}

	private void RecursiveDespawnSprites(Transform trans)
	{
		// Children are visited before the node itself, and the holder is checked too.
		for(int i = 0; i < trans.childCount; ++i)
		{
			RecursiveDespawnSprites(trans.GetChild(i));
		}
		CharacterSprite spr = trans.GetComponent<CharacterSprite>();
		if(spr.NotNull())
		{
			spr.Despawn();
		}
	}

	public void OnDrawGizmos()
	{
		if (m_template.NotNull())
		{
			if (m_template.NotNull() && m_template.m_motionType == CharacterTemplateLimb.MotionType.STIFF)
			{
				Gizmos.color = new Color32(0xC8, 0xC8, 0xFF, 0xFF);
				Gizmos.DrawLine(m_transform.position, GetStiffLimbTarget());
				Gizmos.DrawWireSphere(GetStiffLimbTarget(), m_template.m_stiffnessTargetRadius);
				Gizmos.DrawSphere(m_stiffLimbMoverPos, 0.1f);
			}
			else
			{
				Gizmos.DrawLine(m_transform.position, m_transformRigidbody.position);
			}
		}
	}

	Vector2 m_stiffLimbMoverPos = Vector2.zero;
	Vector2 m_stiffLimbMoverVel = Vector2.zero;
	/// <summary>
	/// World point m_stiffnessTargetDistance along the limb's own -y axis, following its rotation.
	/// </summary>
	private Vector2 GetStiffLimbTarget() { return m_transform.position + m_transform.rotation * new Vector2(0f, -m_template.m_stiffnessTargetDistance); }

	private void FixedUpdate()
	{
	}

	private float GetAngleToBody()
	{
		// Angle from the limb origin to the rigidbody, with the same +90 offset the STIFF path
		// uses.
		return (m_transformRigidbody.position - m_transform.position).ToDegrees2D() + 90f;
	}

	private void Update()
	{
		if(m_template.NotNull())
		{
			if(m_template.m_motionType == CharacterTemplateLimb.MotionType.PHYSICS)
			{
				m_transformSprite.SetAbsoluteRotZ(GetAngleToBody());
			}
			else if(m_template.m_motionType == CharacterTemplateLimb.MotionType.STIFF)
			{
				Vector2 target = GetStiffLimbTarget();
				Vector2 diff = target - m_stiffLimbMoverPos;
				float mag = diff.magnitude;
				// Drags a mover outside the radius onto its edge: with radius 0.5 and distance 2,
				// diff shrinks to 0.5 and the mover jumps 1.5 closer.
				if(mag > m_template.m_stiffnessTargetRadius)
				{
					Vector2 rem = diff;
					diff = diff * m_template.m_stiffnessTargetRadius / mag;
					mag = m_template.m_stiffnessTargetRadius;
					m_stiffLimbMoverPos += rem - diff;
				}

				if(mag > 0.001f)
				{
					// Acceleration grows linearly from zero at the target to full
					// m_stiffnessTargetAccel at the radius; the 0.001 guard keeps diff / mag away
					// from near-zero division.
					m_stiffLimbMoverVel += (diff / mag) * (mag / m_template.m_stiffnessTargetRadius) * m_template.m_stiffnessTargetAccel * Time.deltaTime;
				}
				m_stiffLimbMoverVel *= m_template.m_stiffnessTargetDampening;

				m_stiffLimbMoverPos += m_stiffLimbMoverVel * Time.deltaTime;
				
				if(m_template.m_stiffnessRotationMult > 0f)
				{
					float angle = (m_stiffLimbMoverPos - m_transform.position.ToVector2()).ToDegrees() + 90f;
					float curAng = m_transform.rotation.eulerAngles.z;
					// Blends from the limb's own z rotation toward the mover's direction by
					// m_stiffnessRotationMult.
					m_transformSprite.SetAbsoluteRotZ(curAng.DegreesLerpToward(angle, m_template.m_stiffnessRotationMult));
				}
				if(m_template.m_stiffnessPositionOffsetMag > 0f)
				{
					// Displaces the holder from its rest offset by the mover's lag behind the
					// target, scaled by m_stiffnessPositionOffsetMag.
					m_transformSprite.SetAbsolutePos2D(this.transform.position.ToVector2() + (m_baseSpriteLocalPos + (m_stiffLimbMoverPos - GetStiffLimbTarget()) * m_template.m_stiffnessPositionOffsetMag));
				}
			}
		}
	}

	public CharacterTemplateLimb Template { get { return m_template; } }
	
	internal void SetScaleMultiplier( float scale )
	{
		// Requires an assigned template, since m_template is dereferenced without a check.
		m_joint.connectedAnchor = m_template.transform.localPosition * scale;
	}
}

/*
 * Holds a character's tunable movement and feel values (gravity, drag, jump power, inertia,
 * stretch, squash, wobble and mass) as inspector fields. It has no behaviour of its own, and
 * CharacterTemplate hands it out through its Physics property.
 */
using HeavyDutyInspector;
using UnityEngine;

public class CharacterPhysicsTemplate : MonoBehaviour
{
	[SerializeField, Comment("Not implemented")]
	public float					m_dragFlight;
	[SerializeField]
	public PhysicsMaterial2D		m_physicsMat;
	[SerializeField]
	public float					m_gravity = 1f;
	[SerializeField]
	public float					m_dragConnected = 1f;
	[SerializeField]
	public float					m_dragGrabbing = 1f;
	[SerializeField]
	public float					m_jumpPower = 1f;
	[SerializeField]
	public float					m_inertia = 1f;
	[SerializeField]
	public float					m_stretchInFlight = 1f;
	[SerializeField]
	public float					m_stretchGrabbed = 1f;
	[SerializeField]
	public float					m_squashImpact = 1f;
	[SerializeField]
	public float					m_wobbleSpeed = 0.5f;
	[SerializeField]
	public float					m_wobbleDampening = 0.9f;
	[SerializeField]
	public float					m_mass = 1f;
}

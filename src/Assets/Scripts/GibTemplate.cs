/*
 * Holds the editor settings shared by every gib spawned from it, covering sprite, colour, motion
 * type, splat spread, scale curve, lifetime, rotation and mass, plus a runtime spawn counter.
 */
using System;
using UnityEngine;

public class GibTemplate : EntityTemplateBase
{
    public Sprite m_sprite;
     
	/// <summary>
	/// Counted up on each gib spawn and used to alternate colliders; not saved with the asset.
	/// </summary>
	[NonSerialized]
	public int m_spawnNum;

    public MoveType m_moveType;
    
	[SerializeField]
	public RangeNormaliser m_distanceToScale;
	[SerializeField]
	public RandomRange m_spread;
	public float m_velocityInherit;

	public Color m_color = Color.white;
	public float m_lifeTime = 3;
	public float m_scaleVariation = 0.4f;
	[SerializeField]
	public float m_randomRotation = 1.0f;
	public float m_mass = 1.0f;

	public enum MoveType
    {
        PHYSICS,
        PHYSICS_STICKY,
        SPLAT,
    }
}

/*
 * Holds the settings for one kind of level projectile: lifespan, movement mode, speed, mass,
 * lethality, what happens on impact, and the sprite, particle and sound names. LevelProjectile
 * reads these when it spawns, as it updates, and when it hits something. Init binds the sprite
 * template to this object's SpriteRenderer.
 */
using UnityEngine;

public class LevelProjectileTemplate : EntityTemplateBase
{
  public float m_lifespan = 0f; // zero for unlimited

  public enum MovementType
  {
    STRAIGHT,
    HOMING 
  }
  public MovementType m_movement = MovementType.STRAIGHT;

  public float m_speed = 5f;
  public float m_mass = 1f;

  public bool m_lethal = false;

  public enum OnImpactType
  {
    DIE,
    SCALE_OUT,
    PERSIST
  }
  /// <summary>
  /// PERSIST keeps the projectile alive after a hit, unless it is lethal and touches the player.
  /// </summary>
  public OnImpactType m_onImpact = OnImpactType.DIE;

  private SpriteTemplate m_sprite = new SpriteTemplate();
  public SpriteTemplate SpriteTemplate { get { return m_sprite; } }

  public string m_particleDeath = null;
  public string m_particleAttached = null;
  
  public string m_soundFire = string.Empty;
  public string m_soundImpact = string.Empty;
  public string m_soundDeath = "gameNodeBeep";

  public override void Init()
  {
    m_sprite.Init(GetComponent<SpriteRenderer>());
  }
}

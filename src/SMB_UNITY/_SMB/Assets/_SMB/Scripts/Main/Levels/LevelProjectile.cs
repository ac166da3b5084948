/*
 * Runs one projectile according to its LevelProjectileTemplate. Each spawn, InitTemplate resets
 * scale, collider, velocity, tag, sprite and attached particle, and plays the fire sound. Update
 * ends the projectile when its lifespan runs out or it leaves the camera, and shrinks it after a
 * SCALE_OUT impact. FixedUpdate steers homing projectiles toward the player. Collisions play
 * sounds and apply the template's impact rule. Die leaves a death particle and then despawns, and
 * OnDespawn releases the attached particle.
 */
using UnityEngine;
using P31.Challenges;

public class LevelProjectile : EntityTemplated<LevelProjectileTemplate>
{
  [SerializeField] private Transform m_spriteTrans = null;

  [System.NonSerialized] private Rigidbody2D m_body = null;
  [System.NonSerialized] private Collider2D m_collider = null;
  
  /// <summary>
  /// Tracks NORMAL versus HAS_COLLIDED and the time spent in the current state, which drives the
  /// scale-out fade.
  /// </summary>
  private ProjectileState m_state = new ProjectileState();
  private EntityParticle m_particleAttached = null;
  private float m_lifeTime = 0.0f;
  /// <summary>
  /// The heading in degrees, used by homing steering and reset by PERSIST bounces.
  /// </summary>
  private float m_angle = 0.0f;

  private const float FADE_OUT_TIME = 0.4f;
  /// <summary>
  /// Measured in degrees per second.
  /// </summary>
  private const float HOMING_TURN_SPEED = 60.0f;
  
  /// <summary>
  /// Components are cached once here, because InitTemplate and Move use them on every spawn.
  /// </summary>
  private void Awake()
  {
    m_body = GetComponent<Rigidbody2D>();
    m_collider = GetComponent<Collider2D>();
  }

  public override bool InitTemplate()
  {
    Transform.SetLocalScale(1.0f);

    m_collider.enabled = true;
    // Taking the heading from the spawn rotation makes homing start turning from the direction the
    // projectile was fired.
    m_angle = Transform.rotation.eulerAngles.z;

    m_lifeTime = 0.0f;
        
    Vector3 relativeSpeed = new Vector3(Template.m_speed, 0, 0);
    // Speed along local x is rotated by the spawn rotation. A rotation of 90° with speed 5 gives a
    // velocity of (0, 5).
    m_body.velocity = Transform.rotation * relativeSpeed;
    m_body.mass = Template.m_mass;
    // Gravity is off so the projectile flies level; a SCALE_OUT impact later sets it to 10.
    m_body.gravityScale = 0.0f;

    // Lethality is expressed through the tag: Death or Untagged.
    tag = ( Template.m_lethal ) ? LayerMasks.ETag.Death.ToString() : LayerMasks.ETag.Untagged.ToString();

    Template.SpriteTemplate.ApplyTo(m_spriteTrans, true);
    
    Sound.Play(Template.m_soundFire);
    
    m_state.State = ProjectileState.StateType.NORMAL;

    if( Template.m_particleAttached.NotNullOrEmpty() )
    {
      // Parenting makes the particle follow the projectile until OnDespawn removes it.
      m_particleAttached = Game.Entities.SpawnParticle(Template.m_particleAttached, Position);
      if( m_particleAttached != null )
      {
        m_particleAttached.transform.SetParent(Transform);
      }
    }
    return true;
  }

  public override void OnDespawn()
  {
    if( m_particleAttached.NotNullOrDespawned() )
    {
      m_particleAttached.Despawn();
    }
  }


  private void Update()
  {
    m_state.Update();

    m_lifeTime += Time.deltaTime;

    // A lifespan of 0 never expires. Expiring calls Die, which spawns the death particle. Leaving
    // the camera bounds (padded by 2) despawns with no particle.
    if (Template.m_lifespan > 0f && m_lifeTime > Template.m_lifespan)
    {
      Die();
      return;
    }
    else if( !Game.Camera.InBoundsPadded2D(m_body.position, 2f) )
    {
      Despawn();
      return;
    }

    if (m_state.State == ProjectileState.StateType.HAS_COLLIDED && Template.m_onImpact == LevelProjectileTemplate.OnImpactType.SCALE_OUT)
    {
      // Shrinks to 1 minus GetTimeScaled(FADE_OUT_TIME); below 0.01 the scale is zeroed and the
      // projectile despawns.
      if( Transform.localScale.x > 0.01f )
      {
        Transform.SetLocalScale(1f - m_state.GetTimeScaled(FADE_OUT_TIME));
      }
      else
      {
        Transform.SetLocalScale(0f);
        Despawn();
        return;
      }
    }

    // now update the level entity which will handle the updated position of this entity
    UpdateLevelEntity(LevelEntity.MoveOption.NONE, false);
  }
  
  private void FixedUpdate()
  {
    Move();
  }
  
  private void Move()
  {
    // Only HOMING changes motion here. STRAIGHT keeps the velocity set in InitTemplate.
    switch( Template.m_movement )
    {
      case LevelProjectileTemplate.MovementType.HOMING:
        if( ExtensionsObject.NotNull(Game.Player) )
        {
          Vector2 vToPlayer = Game.Player.Position - Position;
          // Turns at most 60° per second. With a 0.02 s fixed step, that is 1.2° per step.
          m_angle = ExtensionsFloat.DegreesTurnToward(m_angle, vToPlayer.ToDegrees(), HOMING_TURN_SPEED * Time.deltaTime);

          m_body.rotation = m_angle;
          m_body.velocity = ExtensionsFloat.DegreesToVector(m_angle) * Template.m_speed;
        }

        break;
    }
  }

  public void OnCollisionEnter2D(Collision2D coll)
  {
    Sound.Play(Template.m_soundImpact);
    
    // A lethal hit on the player plays the death sound as well as the impact sound.
    if( Template.m_lethal && coll.collider.CompareTag(LayerMasks.ETag.Player.ToString()) )
    {
      Sound.Play(Template.m_soundDeath);
    }
    
    switch( Template.m_onImpact )
    {
      case LevelProjectileTemplate.OnImpactType.DIE:
        Die();
        break;
      
      case LevelProjectileTemplate.OnImpactType.SCALE_OUT:
        // With the collider off and gravity at 10, the projectile falls while Update shrinks it.
        m_state.State = ProjectileState.StateType.HAS_COLLIDED;
        m_body.gravityScale = 10.0f;
        m_collider.enabled = false;
        break;
      
      case LevelProjectileTemplate.OnImpactType.PERSIST:
        if( coll.collider.CompareTag(LayerMasks.ETag.Player.ToString()) && Template.m_lethal )
        {
          Die();
        }
        else
        {
          // The heading takes the first contact normal, and homing movement steers from it on the
          // next FixedUpdate.
          m_angle = coll.contacts[0].normal.ToDegrees();
        }
        break;
    }
  }
  
  
  private void Die()
  {
    // The death particle is spawned at the current position before despawning.
    Game.Entities.SpawnParticle(Template.m_particleDeath, Position);
    Despawn();
  }
}

/*
 * Drives a tethered biting hazard as a state machine. When the player comes close and is not too
 * far above it, the body turns toward them and waits out its timers. It then pulls the head back,
 * lunges it at a captured point, holds there, retracts and returns to idle. Update advances the
 * timed states. FIRE and RETRACT advance only through LeanTween completion callbacks (ToStay,
 * ToReset). The lethality toggles switch the head's tag in each state, and LateUpdate stretches
 * the leash sprite between body and head while the head is out.
 */
using UnityEngine;

public class ChainChomp : EntityTemplated<ChainChompTemplate>
{
    [Header("Object Link References")]
    [SerializeField]
    private Rigidbody2D m_coreRB;
    [SerializeField]
    private Transform m_head;
    [SerializeField]
    private Transform m_leash;
    [SerializeField]
    private Transform m_centre;
    [SerializeField]
    private Transform m_shadow;

    [Header("Head Link References")]
    [SerializeField]
    private Sprite m_closedSprite;
    [SerializeField]
    private Sprite m_teethSprite;
    [SerializeField]
    private Sprite m_openSprite;
    [Header("Component Sprite References")]
    [SerializeField]
    private Sprite m_centreSprite;

    [Header("Particle String References")]
    [SerializeField]
    private string m_fireParticleName;
    [SerializeField]
    private string m_chompParticleName;
    [Header("Component Sprite References")]
    [SerializeField]
    private string m_soundBite;
    [SerializeField]
    private string m_soundPrime;

    private SpriteRenderer m_headRender;
    private SpriteRenderer m_centreRender;
    private SpriteRenderer m_leashRender;

    private float m_aggroTime;
    private float m_primeDelay;
    private float m_fireDelay;

    private Vector2 m_headDefaultPosLocal = Vector2.zero;
    private Vector2 m_targetPos = Vector2.zero;
    private Vector2 m_headPrimePos = Vector2.zero;
    private Vector3 m_shadowOffset = Vector2.zero;
    /// <summary>
    /// InitTemplate re-rolls the enter radius between 6 and 10, while the exit radius stays at 12,
    /// so a player who has just triggered tracking is not lost again right at the edge.
    /// </summary>
    private float m_aggroEnterRadius = 8f;
    private float m_aggroExitRadius = 12f;

    private float m_resetTime = 0.5f;
    private float m_roteSpeed = 20f;
    private float primeDist = 0.2f;
    /// <summary>
    /// Both are vertical gaps measured as player y minus chomp y: tracking starts only when the gap
    /// is below reactivateHeight, and a lunge is abandoned when it is at or above inactiveHeight.
    /// </summary>
    private float inactiveHeight = 3f;
    private float reactivateHeight = 1f;

    /// <summary>
    /// Each toggle decides whether the head carries the Death tag in the matching state; only
    /// firing starts out enabled.
    /// </summary>
    [Header("Lethality Toggles")]
    public bool lethalOnIdle;
    public bool lethalOnStay;
    public bool lethalOnRetract;
    public bool lethalOnFire = true;

    private CharacterBase m_target;

    private float m_angle;
    private float m_centreAngle;
    private Vector2 m_headReturnOffset;

    private float m_aggroTimer;
    private float m_primeTimer;
    private float m_fireTimer;
    private float m_resetTimer;

    public State m_state;
    public enum State
    {
        IDLE,
        TRACK,
        PRIME,
        FIRE,
        STAY,
        RETRACT,
        RESET
    }


    public override void OnAllocate()
    {
        base.OnAllocate();

        m_headRender = m_head.GetComponent<SpriteRenderer>();
        m_centreRender = m_centre.GetComponent<SpriteRenderer>();
        m_leashRender = m_leash.GetComponent<SpriteRenderer>();
        // The default local positions are recorded before any tween moves the head, so
        // InitTemplate and Retract can put it back.
        m_shadowOffset = m_shadow.transform.localPosition;
        m_headDefaultPosLocal = m_head.localPosition;
    }

    public override bool InitTemplate()
    {
        //initialise chomp
        m_headRender.sprite = m_closedSprite;

        //init centre
        m_centreRender.sprite = m_centreSprite;

        //timers
        m_aggroTime = Template.AggroTime;
        m_fireDelay = Template.FireDelay;

        //init positions
        m_head.localPosition = m_headDefaultPosLocal;
        // A zero X scale hides the leash until LeashStretch sizes it during a lunge.
        m_leash.transform.SetLocalScaleX(0);
        m_leash.localPosition = m_headDefaultPosLocal;

        //Detect wall for angle
        if(Position.x < -2)
        {
            // The starting aim depends on horizontal position: x below -2 aims at -45 degrees, x
            // above 2 at -135, and anything else at -90; body and head rotations are the aim minus
            // 90.
            m_angle = -45f;
        }
        else if (Position.x > 2)
        {
            m_angle = -135;
        }
        else
        {
            m_angle = -90;
        }

        m_coreRB.rotation = m_angle - 90;
        m_head.SetAbsoluteRotZ(m_angle - 90);

        // ToIdle loads every countdown timer from the values just read and sets the idle sprite
        // and tag.
        ToIdle();

        LethalCheck(lethalOnIdle);

        //randomise engage distance
        m_aggroEnterRadius = Random.Range(6f, 10f);

        return true;
    }

    void LateUpdate()
    {
        // LateUpdate runs after every Update, so the leash is fitted to wherever the head ended up
        // this frame.
        if (m_state == State.FIRE || m_state == State.RETRACT || m_state == State.STAY)
        {
            LeashStretch();
        }
    }

    private void Update()
    {
        // State logic runs only while the player exists; without one the chomp holds its state,
        // but the entity update and shadow below still run.
        if (!Game.Player.IsNullOrDespawned())
        {
            switch (m_state)
            {
                case State.IDLE:
                    // A positive difference means the player is above; a player 1 or more units
                    // above is ignored even when in range.
                    if((Game.Player.transform.position.y - this.transform.position.y) < reactivateHeight)
                    {
                        if (CheckRange(m_aggroEnterRadius))
                        {
                            ToTrack();
                        }
                    }
                    break;
                case State.TRACK:
                    TrackPlayer();
                    // While the player stays inside the exit radius, the aggro countdown drains
                    // first and then the prime countdown; a lunge is considered only once both are
                    // used up.
                    if (CheckRange(m_aggroExitRadius))
                    {
                        if(m_aggroTimer > 0)
                        {
                            m_aggroTimer -= Time.deltaTime;
                        }
                        else if (m_primeTimer > 0)
                        {
                            m_primeTimer -= Time.deltaTime;
                        }
                        else
                        {
                            // A player 3 or more units above cancels the lunge and goes through
                            // RESET, which refills the timers via ToIdle.
                            if((Game.Player.transform.position.y - this.transform.position.y) >= inactiveHeight)
                            {
                                //go to reset
                                m_state = State.RESET;
                            }
                            else
                            {
                                LethalCheck(lethalOnFire);
                                // The target is captured once, here, so later player movement does
                                // not redirect the lunge.
                                m_targetPos = Game.Player.Position;
                                ToPrime();
                            }
                        }
                    }
                    else
                    {
                        m_state = State.RESET;
                    }
                    break;
                case State.PRIME:
                    if (m_fireTimer > 0)
                    {
                        m_fireTimer -= Time.deltaTime;
                    }
                    else
                    {
                        ToFire();
                    }
                    break;
                // FIRE and RETRACT need no per-frame work because the head tweens end in the
                // ToStay and ToReset callbacks.
                case State.FIRE:
                    break;
                case State.STAY:
                    if (m_resetTimer > 0)
                    {
                        m_resetTimer -= Time.deltaTime;
                    }
                    else
                    {
                        // The timer is refilled here because ToRetract does not do it.
                        m_resetTimer = m_resetTime;
                        ToRetract();
                    }
                    break;
                case State.RETRACT:
                    break;
                case State.RESET:
                    ToIdle();
                    break;
            }
        }
        UpdateLevelEntity(LevelEntity.MoveOption.NORMAL);
        // The shadow keeps the offset it had at allocation, measured from the head's world
        // position, so it follows the head through a lunge.
        m_shadow.transform.position = this.m_head.transform.position + m_shadowOffset;
    }

    private bool CheckRange(float range)
    {
        // Squared lengths avoid a square root, and the test is strict: range 8 gives 64, so a
        // 7-unit distance (49) is in range and exactly 8 is not.
        if(((Vector2)(Game.Player.Position - this.Position)).sqrMagnitude < (range * range))
        {
            return true;
        }
        return false;
    }

    private void LethalCheck(bool lethalToggle)
    {
        if(lethalToggle)
        {
            this.m_head.tag = "Death";
        }
        else
        {
            this.m_head.tag = "Untagged";
        }
    }

    private void TrackPlayer()
    {
        Vector2 dir = (Vector2)(Game.Player.Position - Position);
        m_angle = ExtensionsFloat.DegreesLerpToward(m_angle, dir.ToDegrees(), m_roteSpeed * Time.deltaTime);
        m_coreRB.rotation = m_angle - 90f;
    }

    private void TrackTargetPos()
    {
        Vector2 dir = (Vector2)(m_targetPos - Position);
        // This turns the same way as TrackPlayer, but toward the captured point; ToPrime calls it
        // once, so it moves the aim only a single step.
        m_angle = ExtensionsFloat.DegreesLerpToward(m_angle, dir.ToDegrees(), m_roteSpeed * Time.deltaTime);
        m_coreRB.rotation = m_angle - 90f;
    }

    private void Retract()
    {
        // Ease-out-back overshoots slightly before settling, and ToReset runs only when the tween
        // completes.
        m_head.gameObject.LTMoveLocal(m_headDefaultPosLocal, 0.5f).setEaseOutBack().setOnComplete(ToReset);
    }

    void ToIdle()
    {
        m_aggroTimer = m_aggroTime;
        m_resetTimer = m_resetTime;
        m_primeTimer = m_primeDelay;
        m_fireTimer = m_fireDelay;

        m_headRender.sprite = m_closedSprite;
        LethalCheck(lethalOnIdle);

        m_state = State.IDLE;
    }

    void ToTrack()
    {
        m_headRender.sprite = m_teethSprite;
        m_state = State.TRACK;
    }

    void ToPrime()
    {
        TrackTargetPos();
        Vector2 offsetVec = m_targetPos - Position;
        // This is the unit vector from body to target; the head is pulled back one unit against it
        // as a wind-up.
        Vector2 offsetDir = offsetVec/(offsetVec.magnitude);
        m_headPrimePos = (Vector2)m_head.position - offsetDir;
        Sound.Play(m_soundPrime);
        m_headRender.sprite = m_openSprite;
        m_centre.SetAbsoluteRotZ(m_angle + 180f - 90f);
        m_state = State.PRIME;
        // The 0.3 s wind-up tween runs alongside PRIME's fire countdown in Update; neither waits
        // for the other.
        m_head.gameObject.LTMove(m_headPrimePos, 0.3f).setEaseInSine();
    }

    void ToFire()
    {
        m_headRender.sprite = m_openSprite;
        SpawnFireParticle();
        LethalCheck(lethalOnFire);
        m_state = State.FIRE;
        Sound.Play(m_soundBite);
        
        // DoChomp is scheduled at 0.15 s, the same length as the lunge tween below, so the bite
        // begins as the head arrives.
        LeanTween.delayedCall(0.15f, DoChomp);
        m_centre.SetAbsoluteRotZ(m_angle - 90);
        m_leash.SetAbsoluteRotZ(m_angle);
        Vector2 offsetVec = m_targetPos - Position;
        //clamp offset dist
        offsetVec = offsetVec.normalized * Mathf.Clamp(offsetVec.magnitude,3.5f,6);
        // The lunge length is clamped to 3.5..6 units along the same direction: a target 10 units
        // away becomes 6 and one 2 units away becomes 3.5. The clamped point replaces m_targetPos,
        // so DoChomp bites there.
        m_targetPos = Position + offsetVec;
        // The head first stops 0.4 units short of the point, squashed to 1.2 by 0.8, and ToStay
        // fires on arrival.
        m_head.gameObject.LTMove(Position + offsetVec - (offsetVec.normalized * 0.4f), 0.15f).setEaseInQuad().setOnComplete(ToStay);
        m_head.gameObject.LTScale(new Vector3(1.2f,0.8f,1f), 0.15f);
    }

    void ToStay()
    {
        LethalCheck(lethalOnStay);
        m_state = State.STAY;
    }

    void ToRetract()
    {
        LethalCheck(lethalOnRetract);

        m_state = State.RETRACT;
        Retract();
    }

    void ToReset()
    {
        LethalCheck(lethalOnIdle);
        m_state = State.RESET;
    }

    void DoChomp()
    {
        LethalCheck(lethalOnStay);
        // Elastic tweens with overshoot 5 spring the head onto the full point and undo the squash.
        m_head.gameObject.LTMove(m_targetPos, 0.7f).setEaseOutElastic().setOvershoot(5);
        m_head.gameObject.LTScale(new Vector3(1f, 1f, 1f), 0.7f).setEaseOutElastic().setOvershoot(5);
        m_headRender.sprite = m_teethSprite;
        SpawnChompParticle();
        // Shake strength falls with camera distance: 0.3 at 0, 0.15 at 5, and 0 from 10 on,
        // because Mathf.Lerp clamps its factor to 0..1.
        Game.Camera.Shake.StartShake(Mathf.Lerp(0.3f, 0, Vector2.Distance(Game.Camera.Position, this.transform.position) / 10), 0.02f, 0.3f, CameraShake.ShakeFade.LINEAR, CameraShake.ShakeMovement.LINEAR);
    }

    private void LeashStretch()
    {
        Vector2 dir = m_head.position - this.transform.position;
        Vector2 midpoint = (this.transform.position).ToVector2().Lerp(m_head.position, 0.5f);
        float stretchLength = dir.magnitude;
        m_leash.transform.SetAbsoluteRotZ((dir.ToDegrees()));

        m_leash.position = midpoint;
        // The X scale is distance divided by sprite width, so the sprite spans the gap exactly; a
        // 4-unit gap with a 2-unit-wide sprite gives scale 2.
        m_leash.SetLocalScaleX( stretchLength / m_leashRender.sprite.bounds.size.x);

        m_centre.SetAbsoluteRotZ(dir.ToDegrees() - 90);
    }

    void SpawnFireParticle()
    {
        if(m_fireParticleName.NotNullOrEmpty())
        {
            EntityParticle fireParticle = Game.Entities.SpawnParticle(m_fireParticleName, m_head.position);
            if(fireParticle != null)
            {
                // Parenting to the head makes the effect travel with the lunge.
                fireParticle.transform.SetParent(m_head);
            }
        }
    }
    void SpawnChompParticle()
    {
        if (m_chompParticleName.NotNullOrEmpty())
        {
            EntityParticle chompParticle = Game.Entities.SpawnParticle(m_chompParticleName, m_head.position);
        }
    }

    public override void OnDespawn()
    {
        if (m_head.gameObject.NotNull())
        {
            // Cancelling the head's tweens keeps their ToStay and ToReset callbacks from running
            // after despawn.
            LeanTween.cancel(m_head.gameObject);
        }
    }

    public override void OnRevive()
    {
        // Reviving despawns this hazard instead of restoring it.
        Despawn();
    }


}

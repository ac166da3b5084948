/*
 * Shared face behaviour for characters. InitTemplate picks the disposition and seeds the timers,
 * and Init caches the transform and Rigidbody2D. Both must run before UpdateFace, which relies on
 * them. Each frame, UpdateFace advances the blink, eye-fix and random-expression timers, eases the
 * face toward its eye target and tilt, calls the subclass hooks UpdateEyes and UpdateMouth, and
 * may start a twitch. When the eye-fix timer runs out, either a random stimulus or SetEyeFix asks
 * the disposition for a new look target and expression; TriggerStimulus does the same for outside
 * events. Both paths play the expression sound through the abstract PlayExpressionSound and can
 * stretch the hold time to the sound's length.
 */
using UnityEngine;

public abstract class CharacterFaceBase : MonoBehaviour
{
    /// <summary>
    /// m_faceAngleBase is the rest angle taken from the layout. m_faceTargetAngle is the tilt added
    /// on top of it, and m_faceAngle is the current eased angle.
    /// </summary>
    protected float m_faceAngleBase = 0;
    protected float m_faceTargetAngle = 0;
    protected float m_faceAngle = 0;

    /// <summary>
    /// m_facePosBase is the rest local position. m_faceOffset is rebuilt every frame as the target
    /// local position: the base plus the clamped pull toward the eye target.
    /// </summary>
    protected Vector2 m_facePosBase = Vector2.zero;
    protected Vector2 m_faceOffset = Vector2.zero;

    protected Transform m_transform = null;
    protected CharacterTemplate m_template = null;
    protected CharacterBase m_parent = null;

    Rigidbody2D m_faceBody = null;


    /// <summary>
    /// Seconds left to hold the current look target and expression before a new one is chosen.
    /// </summary>
    protected float m_eyeFixTimer = 0;
    protected float m_randomExpressionTimer = 0;
    protected float m_blinkTimer = 0;
    /// <summary>
    /// Starts true with a zero timer, so the first UpdateFace flips it to false and waits one blink
    /// interval before the first blink.
    /// </summary>
    protected bool m_blinking = true;
    /// <summary>
    /// Null means nothing to look at; the face then returns to its rest position.
    /// </summary>
    protected Vector2? m_eyeTarget = null;
    protected CharacterDisposition.ExpressionTrigger.ExpressionTriggerResponse m_expression = null;

    protected CharacterDisposition m_disposition = null;

    public CharacterDisposition.ExpressionType Expression 
    {
        get
        {
            // With no expression chosen yet, the face reads as IDLE.
            return m_expression == null ? CharacterDisposition.ExpressionType.IDLE : m_expression.m_response;
        }
    }

    /// <summary>
    /// Seconds subtracted from a sound's length to get the hold time.
    /// </summary>
    public const float EXPRESSION_SOUND_OFFSET = 0.08f;

    public Rigidbody2D FaceBody { get { return m_faceBody; } }

    internal virtual void SetDispositionOverride(CharacterDisposition characterDisposition) { }
    
    internal virtual void InitTemplate(CharacterTemplate template, CharacterBase parent)
    {
        m_parent = parent;
        m_template = template;

        if (m_template.Disposition.NotNull())
            m_disposition = m_template.Disposition;
        else
            m_disposition = m_parent.DefaultDisposition;

        // Seeds the random-expression countdown from the disposition's range.
        m_randomExpressionTimer = m_disposition.m_randomExpressionRange.GetValue();
        m_eyeFixTimer = 0.0f;
    }

    internal virtual void Init()
    {
        m_transform = transform;
        m_faceBody = GetComponent<Rigidbody2D>();
    }

    public bool IsAllowedToVocalise()
    {
        return m_parent.IsAllowedToVocalise();
    }

    protected virtual void UpdateEyes() { }

    protected virtual void UpdateMouth() { }

    public virtual void UpdateFace(CharacterTwitchControl twitchControl)
    {
        m_blinkTimer -= Time.deltaTime;
        if (m_blinkTimer <= 0)
        {
            // When a blink starts, the timer gets the blink duration; when it ends, the timer gets
            // the interval until the next blink.
            m_blinkTimer = !m_blinking ? m_disposition.GetBlinkTime() : m_disposition.GetBlinkInterval();
            m_blinking = !m_blinking;
        }

        m_eyeFixTimer -= Time.deltaTime;
        m_randomExpressionTimer -= Time.deltaTime;

        if (m_eyeFixTimer <= 0)
        {
            // Random expressions are only possible when the range's Max is positive. If
            // TriggerStimulus fails, the fix timer stays expired, and the next frame falls through
            // to SetEyeFix.
            if (m_disposition.m_randomExpressionRange.Max > 0 && m_randomExpressionTimer <= 0)
            {
                m_randomExpressionTimer = m_disposition.m_randomExpressionRange.GetValue();
                TriggerStimulus(CharacterDisposition.StimulusType.EXTERNAL_RANDOM);
            }
            else
            {
                m_eyeFixTimer = m_disposition.GetFixTime();
                SetEyeFix();
            }
        }

        m_faceOffset = m_facePosBase;
        if(m_eyeTarget != null)
        {
            // This is a world-space vector from the face to the target, clamped by the template's
            // move range and then added to the local rest position.
            Vector2 floatinEye = (Vector2)m_eyeTarget - m_transform.position.ToVector2();
            floatinEye = floatinEye.Clamp(m_template.FaceMoveRange);

            m_faceOffset += floatinEye;
        }

        // Moves a fixed 20% of the remaining distance each frame, so the speed depends on frame
        // rate. For example, a gap of 1 unit shrinks to 0.8 after one frame.
        m_transform.localPosition = m_transform.localPosition.ToVector2().Lerp(m_faceOffset, 0.2f);

        // The angle eases 18% per frame toward the rest angle plus the current tilt.
        m_faceAngle = m_faceAngle.DegreesLerpToward(m_faceTargetAngle + m_faceAngleBase, 0.18f);
        m_transform.SetLocalRotZ(m_faceAngle);

        UpdateEyes();
        UpdateMouth();
        // A new twitch is only requested once the previous one is complete. It fires a random
        // stimulus only if it actually started and is flagged to do so.
        if (twitchControl.IsComplete())
        {
            var twitch = m_disposition.GetTwitch();
            if (twitch != null && twitchControl.StartTwitch(twitch))
            {
                if (twitch.m_triggerRandom)
                    TriggerStimulus(CharacterDisposition.StimulusType.EXTERNAL_RANDOM);
            }
        }
    }

    /// <summary>
    /// Returns true only when an expression is applied. A positive forceFixTime replaces the
    /// disposition's hold time, but a longer expression sound can still overwrite it.
    /// </summary>
    internal bool TriggerStimulus(CharacterDisposition.StimulusType stimulus, float forceFixTime = -1.0f)
    {
        // single stimulus when character didn't win in pachinko which is replaced by pachinko event if it doesn't exist
        if (stimulus == CharacterDisposition.StimulusType.EXTERNAL_NOT_WON_IN_PACHINKO)
        {
            // If the disposition has no response for the not-won stimulus, it is treated as the
            // general pachinko event.
            if (!m_disposition.HasStimulus(stimulus))
                stimulus = CharacterDisposition.StimulusType.EXTERNAL_PACHINKO_EVENT;
        }

        CharacterDisposition.ExpressionTrigger.ExpressionTriggerResponse exp = null;
        // The eye target is passed by reference and can change here, even when the dummy or
        // vocalise checks below then reject the stimulus.
        if (m_disposition.ChooseExpressionExternal(m_parent, stimulus, ref m_eyeTarget, ref exp))
        {
            bool allowedToVocalise = IsAllowedToVocalise();

            if (m_parent.Template.IsCustomDummy())
                return false;

            // pachinko event doesn't need to check for the specific response
            if (stimulus != CharacterDisposition.StimulusType.EXTERNAL_PACHINKO_EVENT)
            {
                // A VOCALISE response is rejected while vocalising is not allowed, except for
                // pachinko events.
                if(exp.m_response == CharacterDisposition.ExpressionType.VOCALISE)
                    if (!allowedToVocalise)
                        return false;
            }

            SetNewExpression(exp);
                      
            if (forceFixTime > 0.0f)
                m_eyeFixTimer = forceFixTime;
            else
                m_eyeFixTimer = m_disposition.GetFixTime();

            // For example, a 1.0 s sound sets the hold time to 0.92 s. A sound of 0.08 s or
            // shorter keeps the disposition's hold time.
            if(allowedToVocalise)
            {
                if(m_expression.NotNull())
                {
                    float offset = PlayExpressionSound(m_expression.m_response);
                    if(offset > EXPRESSION_SOUND_OFFSET)
                        m_eyeFixTimer = offset - EXPRESSION_SOUND_OFFSET;
                }
            }

            return true;
        }

        return false;
    }

    protected virtual void SetNewExpression(CharacterDisposition.ExpressionTrigger.ExpressionTriggerResponse exp)
    {
        m_expression = exp;
    }

    /// <summary>
    /// Picks a new look target, idle expression and face tilt. Non-interactive characters just look
    /// at a random point within 3 units.
    /// </summary>
    void SetEyeFix()
    {
        m_eyeTarget = null;
        if (m_parent.SpecialMode == CharacterBase.SpecialModeType.NON_INTERACTIVE)
        {
            m_eyeTarget = m_transform.position.ToVector2() + UnityEngine.Random.insideUnitCircle * 3f;
            return;
        }

        // Collects points of interest within 8 units. The loop below removes this character's own
        // entry by shifting the later entries down one place; only the first match is removed.
        int numPointsOfInterest = Game.Level.GetPointsOfInterest(m_transform.position, 8.0f, out Collider2D[] pointOfInterests);

        for (int i = 0; i < numPointsOfInterest; ++i)
        {
            var characterBase = pointOfInterests[i].GetComponent<CharacterBase>();
            if (characterBase.NotNullOrDespawned() && characterBase == m_parent)
            {
                // Trace: for [A, self, B] with i = 1, B is copied to slot 1 and the count drops
                // from 3 to 2, leaving [A, B].
                for (int j = (i + 1); j < numPointsOfInterest; ++j)
                {
                    pointOfInterests[i] = pointOfInterests[j];
                    ++i;
                }
                --numPointsOfInterest;
                break;
            }
        }

        CharacterDisposition.ExpressionTrigger.ExpressionTriggerResponse exp = null;
        // The last argument tells the disposition that vocalising is currently not allowed.
        m_disposition.ChooseLookAtIdle(numPointsOfInterest, pointOfInterests, m_parent, ref m_eyeTarget, ref exp, !IsAllowedToVocalise());

        SetNewExpression(exp);
        if (IsAllowedToVocalise())
        {
            if (m_expression.NotNull())
            {
                float offset = PlayExpressionSound(m_expression.m_response);
                if (offset > EXPRESSION_SOUND_OFFSET)
                    m_eyeFixTimer = offset - EXPRESSION_SOUND_OFFSET;
            }
        }
        // Each new fix also picks a new tilt, which UpdateFace eases toward.
        m_faceTargetAngle = m_template.GetFaceTilt();
    }

    protected abstract float PlayExpressionSound(CharacterDisposition.ExpressionType expression);
    
    internal virtual void SetMaterialOnEyes(Material spriteMaterial)
    {

    }

    public Vector2? GetEyeTarget()
    {
        // Null when the face has no current look target.
        return m_eyeTarget;
    }

    internal virtual void SetSpecialMode(CharacterBase.SpecialModeType value)
    {

    }
}

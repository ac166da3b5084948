/*
 * Face for custom characters, drawn as a mesh whose materials come from the template's custom
 * CharacterDefinition. In NORMAL mode it runs the shared face update, then shifts the static face
 * texture opposite to the face offset and refreshes the face image when more than 0.16 s has built
 * up. Editing modes swap the material for a live camera feed, a fixed chosen expression, or the
 * texture-setting material. DUMMY hides the renderers and ignores expression changes and sounds.
 * Expressions and sounds are reduced to the definition's smaller FaceType and SoundType sets, with
 * SoundType.TOTAL meaning no sound.
 */
using UnityEngine;
using System;
using DarkTonic.MasterAudio;

public class CharacterFaceCustom : CharacterFaceBase
{
    /// <summary>
    /// UpdateFace only acts in NORMAL and EDITING_SET_EXPRESSION. In EDITING_LIVE,
    /// EDITING_SET_TEXTURE and DUMMY the face is not updated each frame.
    /// </summary>
    public enum FaceMode
    {
        NORMAL,
        EDITING_LIVE,
        EDITING_SET_EXPRESSION,
        EDITING_SET_TEXTURE,
        DUMMY,
    };

    [SerializeField]
    MeshRenderer m_faceRender = null;
    [SerializeField]
    MeshFilter m_faceMesh = null;
    [SerializeField]
    SpriteRenderer m_faceFrame = null;

    [NonSerialized]
    CharacterCustom m_parentCustom = null;

    /// <summary>
    /// Used as the face renderer's sortingOrder.
    /// </summary>
    const int FACE_SORTING_LAYER = 5;

    Texture m_liveTex = null;
    FaceMode m_mode = FaceMode.NORMAL;
    CustomCharacterManager.CharacterDefinition m_definition = null;
    CustomCharacterManager.FaceType m_currentFace = CustomCharacterManager.FaceType.IDLE0;
    AudioSource m_audioSource = null;

    /// <summary>
    /// Fixed VOCALISE response with no parameter, shown by PreviewSound.
    /// </summary>
    CharacterDisposition.ExpressionTrigger.ExpressionTriggerResponse m_vocaliseResponse = new CharacterDisposition.ExpressionTrigger.ExpressionTriggerResponse
    {
        m_param = null,
        m_response = CharacterDisposition.ExpressionType.VOCALISE
    };

    const int FACE_SORTING_OFFSET = 1;
    float m_faceAnimateCounter = 0;
    const float FACE_ANIMATION_INTERVAL = 0.16f;
    /// <summary>
    /// The face offset is scaled by this and negated for the texture. For example, an offset of
    /// (0.4, 0.2) shifts the static face by (-0.1, -0.05).
    /// </summary>
    const float FACE_UV_OFFSET_SCALER = 0.25f;

    /// <summary>
    /// Face chosen in the editor. EDITING_SET_EXPRESSION keeps reapplying it.
    /// </summary>
    CustomCharacterManager.FaceType m_staticExpression = CustomCharacterManager.FaceType.IDLE0;

    internal override void Init()
    {
        base.Init();
        m_audioSource = GetComponent<AudioSource>();
    }

    internal override void InitTemplate(CharacterTemplate template, CharacterBase character)
    {
        base.InitTemplate(template, character);
        m_definition = template.GetCustomDefinition();

        template.FaceCustomFrame.ApplyTo(m_faceFrame.transform, false);

        // Materials are only assigned when the template provides a definition.
        if(m_definition.NotNull())
        {
            m_faceRender.material = m_definition.MaterialFaceStatic;
            m_faceFrame.material = m_definition.MaterialBody;
        }

        m_faceRender.sortingOrder = FACE_SORTING_LAYER;

        // Null when the character is not a CharacterCustom.
        m_parentCustom = character as CharacterCustom;

        if(template.FaceCustomMesh.NotNull())
            m_faceMesh.mesh = template.FaceCustomMesh;
    }

    public override void UpdateFace(CharacterTwitchControl twitchControl)
    {        
        if (m_mode == FaceMode.NORMAL)
        {
            base.UpdateFace(twitchControl);

            Vector2 faceOffset = m_faceOffset * FACE_UV_OFFSET_SCALER;
            m_definition.SetStaticFaceOffset(-faceOffset);

            m_faceAnimateCounter += Time.deltaTime;

            // The counter is reset to zero rather than reduced by the interval, so leftover frame
            // time is dropped.
            if(m_faceAnimateCounter > FACE_ANIMATION_INTERVAL)
            {             
                m_faceAnimateCounter = 0f;
                if (m_expression.NotNull())
                {
                    CustomCharacterManager.FaceType newFace = ConvertExpression(m_expression.m_response);
                    m_definition.SetStaticFaceExpression(newFace);
                }
            }
        }
        else if (m_mode == FaceMode.EDITING_SET_EXPRESSION)
        {
            m_faceAnimateCounter += Time.deltaTime;

            if (m_faceAnimateCounter > FACE_ANIMATION_INTERVAL)
            {
                m_faceAnimateCounter = 0f;

                m_definition.SetStaticFaceExpression(m_staticExpression);
            }
        }
    }

    protected override void SetNewExpression(CharacterDisposition.ExpressionTrigger.ExpressionTriggerResponse exp)
    {        
        // In DUMMY mode the expression is left unchanged.
        if (m_mode != FaceMode.DUMMY)
        {
            base.SetNewExpression(exp);
            
            CharacterDisposition.ExpressionType exType = CharacterDisposition.ExpressionType.IDLE;
            // A null response shows the IDLE face, which maps to IDLE0.
            if (exp.NotNull())
                exType = exp.m_response;

            CustomCharacterManager.FaceType newFace = ConvertExpression(exType);
            m_definition.SetStaticFaceExpression(newFace);
        }
    }

    public void SetCameraFeed(Texture tex)
    {
        // The texture is also stored so SetMode(EDITING_LIVE) can apply it again later.
        m_liveTex = tex;
        m_definition.SetLiveTexture(m_liveTex);
    }

    internal override void SetSpecialMode(CharacterBase.SpecialModeType value)
    {
        // A silhouette hides both the face and its frame. Otherwise their visibility follows the
        // mode, hidden only in DUMMY.
        if (value == CharacterBase.SpecialModeType.SILLOUETTE)
        {
            m_faceRender.gameObject.SetActive(false);
            m_faceFrame.gameObject.SetActive(false);
        }
        else
        {
            m_faceRender.gameObject.SetActive(m_mode != FaceMode.DUMMY);
            m_faceFrame.gameObject.SetActive(m_mode != FaceMode.DUMMY);
        }
    }

    /// <summary>
    /// Switches mode. The renderers are shown for every mode except DUMMY, and a material is chosen
    /// per mode; DUMMY keeps whatever material was last set.
    /// </summary>
    internal void SetMode(FaceMode mode)
    {
        m_mode = mode;
        m_faceRender.gameObject.SetActive(mode != FaceMode.DUMMY);
        m_faceFrame.gameObject.SetActive(mode != FaceMode.DUMMY);

        switch (mode)
        {
            case FaceMode.NORMAL:
                m_faceRender.sharedMaterial = m_definition.MaterialFaceStatic;
                break;
            case FaceMode.EDITING_LIVE:
                m_faceRender.sharedMaterial = m_definition.MaterialFaceLive; 
                m_definition.SetLiveTexture(m_liveTex);

                // Live editing resets the face to zero offset and angle, so the camera feed sits
                // centred and upright.
                m_faceAngle = 0;
                m_faceOffset = Vector2.zero;
                m_transform.SetLocalPos2D(m_faceOffset);
                m_transform.SetLocalRotZ(m_faceAngle);
                break;
            case FaceMode.EDITING_SET_EXPRESSION:
                m_faceRender.sharedMaterial = m_definition.MaterialFaceStatic;
                break;
            case FaceMode.EDITING_SET_TEXTURE:
                m_faceRender.sharedMaterial = Game.CustomCharacters.MaterialSetTexture;
                break;
            case FaceMode.DUMMY:
                break;
        }
    }

    protected override float PlayExpressionSound(CharacterDisposition.ExpressionType expression)
    {
        return PlayCustomExpressionSound(ConvertExpressionToSound(expression));
    }

    /// <summary>
    /// Returns the sound length the definition reports, or 0 for SoundType.TOTAL or in DUMMY mode.
    /// </summary>
    public float PlayCustomExpressionSound(CustomCharacterManager.SoundType sound)
    {
        if (sound < CustomCharacterManager.SoundType.TOTAL && m_mode != FaceMode.DUMMY)
        {                        
            return m_definition.PlayExpressionSound(sound);
        }

        return 0.0f;
    }

    /// <summary>
    /// Maps an expression to a sound. VOCALISE and CHEER pick one of three vocals using thresholds
    /// 0.33 and 0.66; a roll of 0.5 gives VOCAL1. Every other expression, including DANCE_FACE,
    /// gives TOTAL, meaning silence.
    /// </summary>
    CustomCharacterManager.SoundType ConvertExpressionToSound(CharacterDisposition.ExpressionType expression)
    {
        switch (expression)
        {
            case CharacterDisposition.ExpressionType.IDLE:
            case CharacterDisposition.ExpressionType.BLINK:
            case CharacterDisposition.ExpressionType.WORRIED:
            case CharacterDisposition.ExpressionType.PANIC:
            case CharacterDisposition.ExpressionType.HAPPY:
                return CustomCharacterManager.SoundType.TOTAL;
            case CharacterDisposition.ExpressionType.VOCALISE:
                float value = UnityEngine.Random.Range(0f, 1f);
                if (value < 0.33f) return CustomCharacterManager.SoundType.VOCAL0;
                else if (value < 0.66f) return CustomCharacterManager.SoundType.VOCAL1;
                else return CustomCharacterManager.SoundType.VOCAL2;
            case CharacterDisposition.ExpressionType.CHEER:
                {
                    float v = UnityEngine.Random.Range(0f, 1f);
                    if (v < 0.33f) return CustomCharacterManager.SoundType.VOCAL0;
                    else if (v < 0.66f) return CustomCharacterManager.SoundType.VOCAL1;
                    else return CustomCharacterManager.SoundType.VOCAL2;
                }
            case CharacterDisposition.ExpressionType.DANCE_FACE:
                break;
            default:
                return CustomCharacterManager.SoundType.TOTAL;
        }

        return CustomCharacterManager.SoundType.TOTAL;
    }

    /// <summary>
    /// Many expressions share a face: IDLE and BLINK show IDLE0, WORRIED and HAPPY show IDLE1,
    /// PANIC shows DIE, and VOCALISE and CHEER show VOCAL. Anything unlisted shows IDLE0.
    /// </summary>
    CustomCharacterManager.FaceType ConvertExpression(CharacterDisposition.ExpressionType expression)
    {
        switch (expression)
        {
            case CharacterDisposition.ExpressionType.IDLE:
            case CharacterDisposition.ExpressionType.BLINK:
                return CustomCharacterManager.FaceType.IDLE0;
            case CharacterDisposition.ExpressionType.WORRIED:
            case CharacterDisposition.ExpressionType.HAPPY:
                return CustomCharacterManager.FaceType.IDLE1;
            case CharacterDisposition.ExpressionType.PANIC:
                return CustomCharacterManager.FaceType.DIE;
            case CharacterDisposition.ExpressionType.VOCALISE:
            case CharacterDisposition.ExpressionType.CHEER:
                return CustomCharacterManager.FaceType.VOCAL;
            default:
                return CustomCharacterManager.FaceType.IDLE0;
        }
    }

    /// <summary>
    /// Shows the vocal face and holds it for the sound length minus the offset. For example, length
    /// 1.5 holds for 1.42 s.
    /// </summary>
    internal void PreviewSound(float length)
    {
        SetNewExpression(m_vocaliseResponse);
        m_eyeFixTimer = length - EXPRESSION_SOUND_OFFSET;
    }

    internal void SetFaceExpression(CustomCharacterManager.FaceType expression)
    {
        // Stored so EDITING_SET_EXPRESSION mode keeps reapplying this face in UpdateFace.
        m_staticExpression = expression;
        m_definition.SetStaticFaceExpression(expression);
    }
}

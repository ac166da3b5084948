/*
 * Sets up and animates a character's face from a template, placing the face, eye backing, mouth
 * and eyes, then applying the current Expression through the UpdateEyes and UpdateMouth overrides.
 * Normal-eyed templates, or any template during PANIC, update every eye; chameleon templates
 * update one eye at a time, alternating every two seconds.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CharacterFace : CharacterFaceBase
{
    public Transform Mouth { get { return m_mouth; } }

    [SerializeField]
    CharacterEye[] m_eyes = null;
    [SerializeField]
    Transform m_mouth = null;
    [SerializeField]
    Transform m_eyeBacking = null;

    CharacterExpressionSprite m_mouthControl = new CharacterExpressionSprite();	

	/// <summary>
	/// Chameleon state: the countdown shrinks by Time.deltaTime and the index toggles between 0 and
	/// 1 when it runs out.
	/// </summary>
	float m_chameleonEyeTimer = 0;
	int m_chameleonEyeIndex = 0;
	
    internal override void SetMaterialOnEyes(Material spriteMaterial)
    {
        for (int i = 0; i < m_eyes.Length; ++i)
            if (m_eyes[i].NotNull())
                m_eyes[i].transform.SetMaterialOnAllSpriteRenderers(spriteMaterial);

        m_eyeBacking.transform.SetMaterialOnAllSpriteRenderers(spriteMaterial);
        m_mouth.transform.SetMaterialOnAllSpriteRenderers(spriteMaterial);
    }

    protected override void UpdateEyes()
    {
        // PANIC overrides any special-eye mode, so every eye reacts together.
        if (m_parent.Template.m_specialEyes == CharacterTemplate.SpecialEyesEnum.NORMAL || Expression == CharacterDisposition.ExpressionType.PANIC)
        {
            for (int i = 0; i < m_eyes.Length; ++i)
            {
                if (m_eyes[i].NotNull())
                    m_eyes[i].UpdateEye(Expression, m_blinking, m_eyeTarget);
            }
        }
		else if (m_parent.Template.m_specialEyes == CharacterTemplate.SpecialEyesEnum.CHAMELEON)
		{
			m_chameleonEyeTimer -= Time.deltaTime;
			// The switch is held back during BLINK, so the timer keeps falling and the switch
			// fires on the first later non-blink frame. With the timer at 0.01 and deltaTime 0.02,
			// it reaches -0.01, the index goes 0→1 and the timer resets to 2.
			if (m_chameleonEyeTimer < 0 && Expression != CharacterDisposition.ExpressionType.BLINK)
			{
				m_chameleonEyeTimer = 2.0f;
				m_chameleonEyeIndex = (m_chameleonEyeIndex + 1) % 2;
			}
			
			for (int i = 0; i < m_eyes.Length; ++i)
			{
				// Only the eye matching the index updates; eyes past index 1 never update in this
				// mode.
				if (m_eyes[i].NotNull() && m_chameleonEyeIndex == i)
				{
					m_eyes[i].UpdateEye(Expression, m_blinking, m_eyeTarget);
				}
			}
		}	
	}

    protected override void UpdateMouth()
    {
        m_mouthControl.SetExpression(Expression);
    }

    internal override void SetDispositionOverride(CharacterDisposition d)
    {
        // Falls back from the override to the template's disposition, then to the parent's
        // default.
        if (d.NotNull())
            m_disposition = d;
        else if (m_template.Disposition.NotNull())
            m_disposition = m_template.Disposition;
        else
            m_disposition = m_parent.DefaultDisposition;
    }

    public bool Blinking { get { return m_blinking; } }

    internal override void Init()
    {
        // Reset before base.Init so chameleon cycling restarts on eye 0.
        m_chameleonEyeIndex = 0;
        base.Init();
    }

    internal override void InitTemplate(CharacterTemplate template, CharacterBase character)
    {
        base.InitTemplate(template, character);
        template.Face.ApplyTo(m_transform, false);
        // Base position and angle are captured after the template is applied, so they hold the
        // template's placement.
        m_facePosBase = m_transform.localPosition;
        m_faceAngle = m_faceAngleBase = m_transform.localRotation.eulerAngles.z;

        m_mouthControl.InitTemplate(Mouth, template.Mouth, template.MouthExpressions);

        template.EyeBacking.ApplyTo(m_eyeBacking, false);

        for (int i = 0; i < m_eyes.Length; ++i)
        {
            if (m_eyes[i].NotNull())
            {
                // Eye slots beyond the template's eye count get a null template.
                if (i < template.GetNumEyeTemplates())
                    m_eyes[i].InitTemplate(template.GetEyeTemplate(i));
                else
                    m_eyes[i].InitTemplate(null);
            }
        }
    }

    protected override float PlayExpressionSound(CharacterDisposition.ExpressionType expression)
    {
        var soundString = m_parent.Template.m_expressionSounds.GetExpression(expression);
        // Returns the playing clip's length, or 0 when there is no sound string or playback
        // returns null.
        if (soundString.NotNullOrEmpty())
        {
            var result = Sound.PlayAndRemember(soundString);
            if (result != null)
                return result.ActingVariation.VarAudio.clip.length;
        }
        return 0.0f;
    }
}

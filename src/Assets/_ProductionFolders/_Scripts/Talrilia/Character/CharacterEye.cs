/*
 * Positions and animates one eye from a CharacterTemplateEye. Awake must run before InitTemplate
 * because it caches the transform and shine renderer. InitTemplate copies the template's position
 * and its pupil and shine sprites, and deactivates the eye when no template is given. UpdateEye
 * then moves the pupil toward an optional world target and picks the pupil and shine frames. The
 * blink frame is used only while blinking and only when the pupil has no frame of its own for the
 * expression.
 */
using UnityEngine;


//---------------------------------------------------
//	CharacterEye
//
//	
//---------------------------------------------------
public class CharacterEye : MonoBehaviour {

	[SerializeField]
	Transform m_pupil;
	[SerializeField]
	Transform m_shine;
	
	Transform m_transform;
	SpriteRenderer m_shineSprite;
	CharacterTemplateEye m_tpl;
	CharacterExpressionSprite m_pupilControl = new CharacterExpressionSprite();
	Vector3 m_baseShineScale = Vector3.zero;
	public bool IsEnabled { get { return base.gameObject.activeInHierarchy && m_tpl.NotNull(); } }

	private void Awake()
	{
		m_transform = transform;
		m_shineSprite = null;

		if (m_shine.NotNull())
		{
			m_shineSprite = m_shine.GetComponent<SpriteRenderer>();
		}
	}

	public void InitTemplate(CharacterTemplateEye tpl)
	{
		if (tpl.NotNull())
		{
			m_pupilControl.InitTemplate(m_pupil, tpl.SpritePupil, tpl.PupilTemplate);
			m_transform.localPosition = tpl.transform.localPosition;
			tpl.PupilShineSprite.ApplyTo(m_shine);
			m_baseShineScale = m_shine.localScale;
		}
		gameObject.SetActive(tpl.NotNull());

		m_tpl = tpl;
	}

	public void UpdateEye(CharacterDisposition.ExpressionType expression, bool blinking, Vector2? target)
	{
		if (IsEnabled)
		{
			Vector2 pupilLocalPos = m_tpl.SpritePupil.Position;

			if (target.HasValue)
			{
				// The offset is clamped to PupilRange, then y is scaled and capped, and x is
				// scaled by the same ratio to keep the direction. For example, with lookAt (2,4),
				// scale 0.5 and cap 1, y becomes 2 then 1, and x becomes 2*(1/4)=0.5.
				Vector2 lookAt = target.Value - m_transform.position.ToVector2();
				lookAt = lookAt.Clamp(m_tpl.PupilRange);

				Vector2 projection = lookAt;
				projection.y *= m_tpl.m_pupilScaleYRange;
				projection.y = projection.y.ClampToCeiling(m_tpl.m_pupilClampYRangeMax);

				// A near-zero y skips the ratio, so the division cannot blow up and x stays
				// unscaled.
				if (lookAt.y.Abs() > 1e-6f)
				{
					projection.x = lookAt.x * (projection.y / lookAt.y);
				}

				pupilLocalPos = projection;
			}
			// The offset applies to both the targeted and the resting position.
			pupilLocalPos += m_tpl.LazyEyeOffset;
			m_pupilControl.SetLocalPos(pupilLocalPos);

			CharacterDisposition.ExpressionType exp = expression;
			if(blinking && !m_pupilControl.HasExpression(expression))
			{
				exp = CharacterDisposition.ExpressionType.BLINK;
			}
			m_pupilControl.SetExpression(exp);

			//Update the shine
			if(m_shine.gameObject.activeSelf)
			{

				if (m_tpl.PupilShineTemplate.NotNull() && m_shineSprite.NotNull())
				{
					m_shineSprite.sprite = m_tpl.PupilShineTemplate.GetExpression(exp);
				}

				// Reset every update so the shine stays upright whatever the head's rotation.
				m_shine.rotation = Quaternion.identity;
			}
		}
	}
}

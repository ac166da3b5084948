/*
 * Marks one eye on a character rig. It holds the pupil and shine transforms, their expression
 * frames, the pupil's movement range and a lazy-eye offset. CharacterTemplate.Init calls Init,
 * which wraps the eye, pupil and shine in SpriteTemplates; until then those templates are
 * uninitialised. In the editor, a gizmo draws the pupil range and the optional vertical clamp.
 */
using HeavyDutyInspector;
using UnityEngine;


public class CharacterTemplateEye : MonoBehaviour
{
	#region INSPECTOR

	[SerializeField, Comment("Position of this Transform determines the center of the eye's range, while the transform of the pupil defines the eye's forward looking idle position")]
	private Transform				m_pupil;
	[SerializeField]
	private Transform				m_pupilShine;
	[SerializeField]
	private CharacterExpressionSpriteFrames			m_pupilTemplate;
	[SerializeField]
	private CharacterExpressionSpriteFrames			m_pupilShineTemplate;
	[SerializeField]
	private float					m_pupilRange = 0.1f;

	[SerializeField]
	public float					m_pupilScaleYRange = 1;
	[SerializeField]
	public float					m_pupilClampYRangeMax = 5;

	[SerializeField]
	private Vector2					m_lazyEyeOffset = Vector2.zero;
	#endregion

	#region PRIVATE


	private SpriteTemplate			m_eyeSprite = new SpriteTemplate();

	private SpriteTemplate          m_pupilSprite = new SpriteTemplate();
	private SpriteTemplate			m_pupilShineSprite = new SpriteTemplate();

	#endregion

	#region PUBLIC
	public Vector2 LazyEyeOffset
	{
		get { return m_lazyEyeOffset; }
	}

	public CharacterExpressionSpriteFrames PupilTemplate
	{
		get { return m_pupilTemplate; }
	}
	public CharacterExpressionSpriteFrames PupilShineTemplate
	{
		get { return m_pupilShineTemplate; }
	}

	public float PupilRange
	{
		get { return m_pupilRange; }
	}

	public SpriteTemplate PupilShineSprite
	{
		get { return m_pupilShineSprite; }
	}

	public SpriteTemplate SpritePupil
	{
		get { return m_pupilSprite; }
	}

	public SpriteTemplate SpriteEye
	{
		get { return m_eyeSprite; }
	}
	#endregion

	#region UNITY_MONOBEHAVIOUR

	public void Init()
	{
		// The eye sprite wraps this object's own transform, while the pupil and shine use the
		// assigned child transforms.
		m_pupilSprite.Init(m_pupil);
		m_eyeSprite.Init(this.transform);
		m_pupilShineSprite.Init(m_pupilShine);
	}

	public void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color32(200, 200, 255, 255);
		// Sphere radius equals m_pupilRange, showing how far the pupil may move from this
		// transform's centre.
		Gizmos.DrawWireSphere(transform.position, m_pupilRange);
		if(m_pupilClampYRangeMax < 5)
		{
			// A 0.4-wide horizontal line drawn at the clamp height, shown only when the clamp is
			// below 5.
			Gizmos.DrawLine(transform.position+new Vector3(-0.2f, m_pupilClampYRangeMax, 0), transform.position+new Vector3(0.2f, m_pupilClampYRangeMax, 0));
		}
	}
	#endregion

	#region PRIVATE
	#endregion

	#region STATIC
	#endregion
}

/*
 * A three-piece track (left cap, stretched centre, right cap) that SetUp sizes to a given length,
 * either centred on its origin or extending from it. Awake must run before SetUp, because it
 * records the centre piece's base x scale, which every length multiplies.
 */
using UnityEngine;

public class LevelDecorationTrack : EntityTemplated<LevelDecorationTrackTemplate>
{
	[SerializeField]
	private SpriteRenderer m_left;

	[SerializeField]
	private SpriteRenderer m_center;

	[SerializeField]
	private SpriteRenderer m_right;

	private float m_baseWidth = 1f;

	public const string TEMPLATE_NODE = "trackLinearNode";

	public const string TEMPLATE_TRACK = "trackLinearTrack";

	private const string TEMPLATE_NODE_SLOT = "trackLinearNode";

	private void Awake()
	{
		m_baseWidth = m_center.transform.localScale.x;
	}

	public void SetUp(float length, bool center)
	{
		// The centre is stretched by the length times its base scale. The caps sit at its ends: at
		// ±length/2 when centred, or at 0 and length otherwise.
		m_center.transform.SetLocalScaleX(length * m_baseWidth);
		if (center)
		{
			m_left.transform.SetLocalPosX((0f - length) * 0.5f);
			m_center.transform.SetLocalPosX(0f);
			m_right.transform.SetLocalPosX(length * 0.5f);
		}
		else
		{
			m_center.transform.SetLocalPosX(length * 0.5f);
			m_left.transform.SetLocalPosX(0f);
			m_right.transform.SetLocalPosX(length);
		}
		// The far end's height after rotation becomes the extra cull height, so the track is not
		// culled until that end has passed. For example, an uncentred length of 4 rotated 90°
		// gives 4, while negative values clamp to 0.
		SetExtraCullHeight((m_transform.rotation * new Vector2((!center) ? length : (length * 0.5f), 0f)).y);
	}

	public void Update()
	{
		UpdateLevelEntity();
	}

	public override bool InitTemplate()
	{
		bool useTemplateSprites = true;
		// Only the node template tries the theme's slider sprites. These must number exactly 3 and
		// are read as left, right, centre; otherwise the template's own sprites are used.
		if (base.Template.Id == "trackLinearNode")
		{
			Sprite[] sliderSprites = Game.Inventory.CurrentTheme.GetLoadedResources().GetSliderSprites();
			if (sliderSprites.NotNull() && sliderSprites.Length == 3)
			{
				m_left.sprite = sliderSprites[0];
				m_right.sprite = sliderSprites[1];
				m_center.sprite = sliderSprites[2];
				useTemplateSprites = false;
			}
		}
		if (useTemplateSprites)
		{
			m_left.sprite = base.Template.m_left;
			m_right.sprite = base.Template.m_right;
			m_center.sprite = base.Template.m_center;
		}
		return true;
	}
}

/*
 * One tile of the scrolling background: a sprite renderer plus optional side pieces, whose
 * position LevelBackground moves directly and reads back through Center, Top and Bottom.
 */
using UnityEngine;

public class LevelBackgroundPanel : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer m_bgRenderer;

	[SerializeField]
	private GameObject m_sides;

	private int m_halfHeight = 4;

	public Transform m_transform;

	public int HalfHeight => m_halfHeight;

	/// <summary>
	/// Top and Bottom offset the centre by half of m_halfHeight, so with the default of 4 they lie
	/// 2 above and 2 below the centre.
	/// </summary>
	public float Top => m_transform.position.y + (float)m_halfHeight * 0.5f;

	public float Center => m_transform.position.y;

	public float Bottom => m_transform.position.y - (float)m_halfHeight * 0.5f;

	public void SetSprite(Sprite spr)
	{
		m_bgRenderer.sprite = spr;
	}

	public void Init()
	{
		m_transform = base.transform;
	}

	internal void Shift(float p)
	{
		m_transform.SetAbsolutePosY(m_transform.position.y + p);
	}

	internal void EnableSides(bool visible)
	{
		if (m_sides != null)
		{
			m_sides.SetActive(visible);
		}
	}
}

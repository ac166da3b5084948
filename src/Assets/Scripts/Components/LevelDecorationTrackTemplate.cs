/*
 * Holds the fallback left, centre and right sprites for LevelDecorationTrack.
 */
using UnityEngine;

public class LevelDecorationTrackTemplate : EntityTemplateBase
{
	[SerializeField]
	public Sprite m_left;

	[SerializeField]
	public Sprite m_center;

	[SerializeField]
	public Sprite m_right;
}

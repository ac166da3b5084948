/*
 * Tuning read by ObstacleSquasher: a curve sampled across each period of seconds that slides the
 * body up to m_offset units, plus sprite, squash sound and homing settings.
 */
using UnityEngine;

public class ObstacleSquasherTemplate : EntityTemplateBase
{
	[SerializeField] public AnimationCurvePrefab m_anim = null;
	[SerializeField] public Sprite m_sprite = null;
	public string m_soundSquash = "gameSquasher";

	[SerializeField] public float m_period = 2f;
	[SerializeField] public float m_offset = 4f;

	[SerializeField] public float m_homingSpeed = 0f;   //If higher than 0, will home in on the player
	[SerializeField] public float m_homingFollowDist = 50f;

	public bool IsHoming
	{
		get { return m_homingSpeed > 0; }
	}
}

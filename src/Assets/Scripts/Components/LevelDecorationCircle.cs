/*
 * A rotating decoration that can be linked to another level entity and copies that entity's polar
 * rotation each frame. Init sets its themed rotator sprite and starts it unlinked.
 */
using UnityEngine;

public class LevelDecorationCircle : LevelEntity
{
	[SerializeField]
	private Transform m_rotating;

	private LevelEntity m_linked;

	[SerializeField]
	private SpriteRenderer m_themedSprite;

	public void Update()
	{
		if (m_linked.NotNullOrDespawned())
		{
			m_rotating.SetLocalRotZ(m_linked.GetLevelPolarMove());
		}
		else
		{
			// When the linked entity fails the check, the link is dropped and the rotator keeps
			// its last rotation.
			m_linked = null;
		}
		UpdateLevelEntity();
	}

	public void LinkToLevelEnt(LevelEntity ent)
	{
		m_linked = ent;
	}

	public LevelEntity GetLinkedEnt()
	{
		return m_linked;
	}

	public override bool Init(GameObject template, Vector3 pos, Quaternion rot)
	{
		if (m_themedSprite.NotNull())
		{
			m_themedSprite.sprite = Game.Inventory.CurrentTheme.GetLoadedResources().GetRotatorSprite();
		}
		m_linked = null;
		return base.Init(template, pos, rot);
	}
}

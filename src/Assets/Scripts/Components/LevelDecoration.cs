/*
 * A templated decoration that applies its template's sprite settings and runs level-entity updates
 * without placeholder movement.
 */
using UnityEngine;

public class LevelDecoration : EntityTemplated<LevelDecorationTemplate>
{
	[SerializeField]
	private Transform m_spriteTrans;

	public override bool InitTemplate()
	{
		base.Template.SpriteTemplate.ApplyTo(m_spriteTrans);
		return true;
	}

	private void Update()
	{
		// NONE skips movement, but persistent sound reporting and culling still run.
		UpdateLevelEntity(MoveOption.NONE);
	}
}

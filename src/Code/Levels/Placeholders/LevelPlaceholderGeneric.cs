/*
 * Spawns a configured entity type and template at a seeded position and reports m_spawnValue as
 * both its minimum and maximum value. Spawn returns that value only when a LevelEntity was
 * created; otherwise it returns 0.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelPlaceholderGeneric : LevelPlaceholder
{
	[SerializeField] private string m_entityType;
	[SerializeField] private string m_entityTemplate;
	[SerializeField] private float m_spawnValue = 1;

	public override float GetValueMin()
	{
		return m_spawnValue;
	}

	public override float GetValueMax()
	{
		return m_spawnValue;
	}

	// Update is called once per frame
	void Update()
	{

	}

	public override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
	}

	public override float Spawn(Vector2 chunkPos, bool mirrored, float maxPoints, MTRandom randomGenny)
	{
		Vector2 pos = chunkPos + GetPosInRange(randomGenny);

		LevelEntity seedNode = SpawnLevelEnt(m_entityType, m_entityTemplate, pos, mirrored);
		if (seedNode)
		{
			return m_spawnValue;
		}

		return 0;
	}
}

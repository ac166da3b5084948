/*
 * Spawns a grab node and upgrades a regular or flying node to its fast variant when maxPoints
 * reaches 15 and fewer than five fast nodes have spawned in a row.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelPlaceholderNode : LevelPlaceholder
{
	[SerializeField] private string m_forceType = null;

	public override float GetValueMin()
	{
		return 0;
	}

	public override float GetValueMax()
	{
		return 15;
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

		// Test if we should be a fast one
		string template = @"tplRegular";
		float result = 0;
		if (m_forceType.NotNullOrEmpty())
		{
			template = m_forceType;
		}

		// Other forced templates leave the counter alone and return 0. Example: maxPoints 20 and a
		// count of 4 gives tplFast, returns 15 and raises the count to 5; the next call resets the
		// count and spawns tplRegular.
		if (!m_forceType.NotNullOrEmpty() || m_forceType == @"tplFlying")
		{
			if (maxPoints >= GetValueMax() && Game.Level.CurrentSpawner.m_consecutiveRedNodes < 5)
			{
				if (!m_forceType.NotNullOrEmpty())
				{
					template = @"tplFast";
					result = GetValueMax();
					Game.Level.CurrentSpawner.m_consecutiveRedNodes++;
				}
				else if (m_forceType == @"tplFlying")
				{
					template = @"tplFlyingFast";
					result = GetValueMax();
					Game.Level.CurrentSpawner.RedNodeIncrement();
				}
			}
			else
			{
				Game.Level.CurrentSpawner.RedNodeReset();
			}
		}

		SpawnLevelEnt("grabNode", template, pos, mirrored);

		return result;
	}
}

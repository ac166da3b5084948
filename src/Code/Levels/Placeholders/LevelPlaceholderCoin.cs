/*
 * Spawns a coin collectible at a seeded position within the range, using the configured coin
 * template and pachinko flag. Spawn, GetValueMin and GetValueMax all report zero value.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelPlaceholderCoin : LevelPlaceholder
{
	[SerializeField]
	private bool m_pachinkoSpawn;

	[SerializeField]
	private string m_coinType = @"tplCoin";

	public override float GetValueMin()
	{
		return 0;
	}

	public override float GetValueMax()
	{
		return 0;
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

		Collectible coin = SpawnLevelEnt(@"collectible", m_coinType, pos, mirrored) as Collectible;
		if (coin.NotNull())
		{
			// The second argument is the flying speed; 0 keeps the coin from moving up.
			coin.SetSpawnStyle(m_pachinkoSpawn, 0);
		}

		return 0;
	}
}

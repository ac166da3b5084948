/*
 * Placeholder for a configured collectible, such as coins or a hat; Spawn only logs an error, and
 * SpawnCollectible is the entry point. SpawnCollectible places the collectible at an unseeded
 * position, never mirrored, and applies the pachinko flag and flying speed. A template flagged
 * one-per-round disables the placeholder until InitSession clears the flag. The class also carries
 * selection parameters, which can be built from JSON, and hat queries that tell a random hat apart
 * from a specific seasonal one.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class LevelPlaceholderCollectible : LevelPlaceholder
{
	[SerializeField]
	private bool m_pachinkoSpawn;

	[SerializeField]
	private CollectibleTemplate m_collectible;

	[HeavyDutyInspector.Comment("Doesn't spawn until player has a couple characters")]
	[SerializeField]
	private bool m_isItem;

	[SerializeField]
	private RegrowthSelectionParams m_selectParams;

	/// <summary>
	/// Runtime-only flag that is not saved with the scene, so it starts false.
	/// </summary>
	[NonSerialized]
	private bool m_sessionDisable;

	[HeavyDutyInspector.Comment("How fast they move up the level. 0 won't move up. 0.8 is easy. 1.6 is hard.")]
	[SerializeField]
	private float m_flyingSpeed = 1f;

	public CollectibleTemplate GetCollectible()
	{
		return m_collectible;
	}

	public bool IsItem
	{
		get { return m_isItem; }
	}

	public float FlyingSpeed
	{
		get { return m_flyingSpeed; }
		set { m_flyingSpeed = value; }
	}

	public bool IsRandomHat
	{
		get
		{
			// A hat collectible with no seasonal hat set counts as random; otherwise
			// GetSpecificHat returns the seasonal id.
			return m_collectible.NotNull() &&
					   m_collectible.m_currency == Collectible.Currency.HAT &&
					   m_collectible.m_seasonalHat == HatDefines.HatId.NONE;
		}
	}

	internal HatDefines.HatId GetSpecificHat()
	{
		if ((m_collectible.NotNull() && m_collectible.m_currency == Collectible.Currency.HAT && m_collectible.m_seasonalHat != HatDefines.HatId.NONE))
		{
			return m_collectible.m_seasonalHat;
		}

		return HatDefines.HatId.NONE;
	}

	public bool IsDisabledForSession
	{
		get { return m_sessionDisable; }
	}

	public void DisableForSession()
	{
		m_sessionDisable = true;
	}

	public RegrowthSelectionParams SelectParams
	{
		get { return m_selectParams; }
	}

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
		Debug.LogError("Use SpawnCollectible. Collectibles should be used in the general level spawning");

		return 0;
	}

	public float SpawnCollectible(Vector2 chunkPos)
	{
		Vector2 pos = chunkPos + GetPosInRangeNonDeterministic();

		// Requires m_collectible to be set, because its Id is the spawn template.
		Collectible collectible = SpawnLevelEnt(@"collectible", m_collectible.Id, pos, false) as Collectible;
		if (collectible.NotNull())
		{
			collectible.SetSpawnStyle(m_pachinkoSpawn, FlyingSpeed);
		}

		// Applied whether or not a Collectible was actually spawned.
		if (m_collectible.m_onePerRound)
		{
			m_sessionDisable = true;
		}

		return 0;
	}

	public void SetCollectible(CollectibleTemplate collectible)
	{
		m_collectible = collectible;
	}

	internal void InitSession()
	{
		m_sessionDisable = false;
	}

	internal void SetChanceParams(RegrowthSelectionParamsJSON json)
	{
		m_selectParams = new RegrowthSelectionParams(json);
	}
}

/*
 * A chunk of level content built from child placeholder components. Init, run once, totals their
 * value range and counts node placeholders. IsValidSelection filters the chunk by level height,
 * point bounds, boss presence and a live-event modifier. Spawn then triggers the placeholders at a
 * base height while drawing down a point budget, but it logs an error and returns 0 if Init has
 * not run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelChunk : MonoBehaviour
{
	public enum ChunkOccurenceType
	{
		NORMAL,
		SEASONAL_COLLECTIBLE,
		SEASONAL_HAT,
		OFF_SEASON_HAT
	}

	[SerializeField]
	private ChunkOccurenceType m_occurence;

	[SerializeField]
	public RegrowthSelectionParams m_chance;

	[SerializeField]
	private float m_baseValue = 1f;

	[SerializeField]
	private bool m_ignoreMinValue;

	[SerializeField]
	private float m_height = 5f;

	[SerializeField]
	private float m_selectHeightMin = -1f;

	[SerializeField]
	private float m_selectHeightMax = -1f;

	/// <summary>
	/// These stay at -1 until Init sets them to the base value plus each placeholder's minimum or
	/// maximum.
	/// </summary>
	private float m_valueMin = -1f;

	private float m_valueMax = -1f;

	[SerializeField]
	private bool m_allowMirroring = true;

	[SerializeField]
	private bool m_preventSpawnIfBoss;

	[SerializeField]
	private bool m_containsCollectibles;

	[NonSerialized]
	private List<LevelPlaceholder> m_placeholders = new List<LevelPlaceholder>();

	[NonSerialized]
	private bool m_sessionSpawnDisable;

	private int m_nodeCount;

	[NonSerialized]
	private Transform m_transform;

	private int[] m_spawnOrder;

	public ChunkOccurenceType Occurence => m_occurence;

	public bool IgnoreMinValue => m_ignoreMinValue;

	public float Height => m_height;

	public float ValueMin => m_valueMin;

	public float ValueMax => m_valueMax;

	public int NodeCount => m_nodeCount;

	public void Init()
	{
		// The early return keeps a repeated Init from counting the placeholder values twice.
		if (m_transform.NotNull())
		{
			return;
		}
		m_transform = base.transform;
		m_valueMin = m_valueMax = m_baseValue;
		// The capacity is the child count, but no less than 2.
		m_placeholders.Capacity = m_transform.childCount.ClampToFloor(2);
		foreach (Transform item in base.transform)
		{
			LevelPlaceholder component = item.GetComponent<LevelPlaceholder>();
			if (component is LevelPlaceholderNode)
			{
				m_nodeCount++;
			}
			// Children without a LevelPlaceholder are skipped. For example, a base of 1 and
			// placeholders worth 0.5–2 and 1–3 give ValueMin 2.5 and ValueMax 6.
			if (component.NotNull())
			{
				m_valueMin += component.GetValueMin();
				m_valueMax += component.GetValueMax();
				m_placeholders.Add(component);
			}
		}
		if (m_ignoreMinValue)
		{
			// A zeroed minimum lets the chunk pass the ValueMin < maxPoints check whenever
			// maxPoints is positive.
			m_valueMin = 0f;
		}
		m_spawnOrder = new int[m_transform.childCount];
		for (int i = 0; i < m_spawnOrder.Length; i++)
		{
			m_spawnOrder[i] = i;
		}
	}

	public void SetSessionDisable(bool disabled)
	{
		m_sessionSpawnDisable = disabled;
	}

	public bool IsValidSelection(float levelHeight, float minPoints, float maxPoints, bool bossInPlay)
	{
		// A negative height bound means no bound. The lower bound is inclusive and the upper is
		// exclusive, so with 100 and 200 a level height of 200 is rejected.
		if (!m_sessionSpawnDisable && (m_selectHeightMin < 0f || levelHeight >= m_selectHeightMin) && (m_selectHeightMax < 0f || levelHeight < m_selectHeightMax) && (IgnoreMinValue || ValueMax > minPoints) && ValueMin < maxPoints && (!m_preventSpawnIfBoss || !bossInPlay))
		{
			// Chunks with collectibles are rejected while the live-event modifier disabling normal
			// collectibles is active.
			return !m_containsCollectibles || !Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.DISABLE_NORMAL_COLLECTIBLES);
		}
		return false;
	}

	public float Spawn(float max, float basePos, MTRandom randomGenny)
	{
		if (m_transform.IsNull())
		{
			UnityEngine.Debug.LogError("Chunk " + name + " has not been Inited");
			return 0f;
		}
		// For example, with max 10 and base 1 the budget starts at 9. A placeholder returning 3
		// leaves 6 for later placeholders and raises spent to 4.
		float spent = m_baseValue;
		float budget = max - m_baseValue;
		Utils.ShuffleArray(ref m_spawnOrder);
		bool mirror = false;
		// Mirroring is chosen once for the whole chunk, so every placeholder flips together.
		if (m_allowMirroring && randomGenny.value() < 0.5f)
		{
			mirror = true;
		}
		for (int i = 0; i < m_placeholders.Count; i++)
		{
			// A chance of exactly 1 spawns without drawing, so it consumes no number from the
			// random sequence.
			if (m_placeholders[i].ChanceOfSpawn == 1f || randomGenny.Range(0f, 1f) < m_placeholders[i].ChanceOfSpawn)
			{
				Vector2 position = new Vector2(0f, basePos);
				float value = m_placeholders[i].Spawn(position, mirror, budget, randomGenny);
				budget -= value;
				spent += value;
			}
		}
		return spent;
	}

	public void OnDrawGizmos()
	{
		Gizmos.color = new Color32(200, 200, byte.MaxValue, byte.MaxValue);
		// These lines outline a box 8.85 units wide (±4.425) and m_height tall, starting at the
		// chunk's origin.
		Gizmos.DrawLine(base.transform.position + new Vector3(-4.425f, 0f, 0f), base.transform.position + new Vector3(-4.425f, m_height, 0f));
		Gizmos.DrawLine(base.transform.position + new Vector3(4.425f, 0f, 0f), base.transform.position + new Vector3(4.425f, m_height, 0f));
		Gizmos.DrawLine(base.transform.position + new Vector3(-4.425f, 0f, 0f), base.transform.position + new Vector3(4.425f, 0f, 0f));
		Gizmos.DrawLine(base.transform.position + new Vector3(-4.425f, m_height, 0f), base.transform.position + new Vector3(4.425f, m_height, 0f));
	}
}

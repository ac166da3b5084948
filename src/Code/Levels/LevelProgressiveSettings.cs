using UnityEngine;

public class LevelProgressiveSettings : MonoBehaviour 
{
	// How far away the nodes are from the start 
	[SerializeField] RangeNormaliser m_levelToDistanceMax;
	[SerializeField] RangeNormaliser m_levelToDistanceMin;

	// How many points from the get go the player has
	[SerializeField] RangeNormaliser m_levelToStartingPoints;

	// How many points are recieved for passing a chunk
	[SerializeField] RangeNormaliser m_levelToPointsPerChunk;

	/// <summary>
	/// Picks a distance between the per-level bounds using the supplied generator.
	/// </summary>
	public float GetDistance(int level, MTRandom genny)
	{
		float min = m_levelToDistanceMin.GetOutput(level);
		float max = m_levelToDistanceMax.GetOutput(level);

		// Linear blend between the two bounds. With min 10, max 20 and a roll of 0.25, this gives
		// 12.5.
		return min + ((max - min) * genny.value());
	}

	public float GetStartingPoints(int level)
	{
		return m_levelToStartingPoints.GetOutput(level);
	}

	public float GetPointsPerChunk(int level)
	{
		return m_levelToPointsPerChunk.GetOutput(level);
	}
}

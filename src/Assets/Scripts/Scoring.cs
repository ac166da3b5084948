using UnityEngine;

/// <summary>
/// The normal run's score: the distance is the greatest height the kong has reached this session,
/// in whole world units (the scoreboard's markers stand at the same heights).
/// </summary>
public class Scoring
{
	private int m_distance;
	private bool m_submitted;

	public int Distance { get { return m_distance; } }

	public void InitSession()
	{
		m_distance = 0;
		m_submitted = false;
	}

	public void SetHeight(float height)
	{
		int distance = Mathf.FloorToInt(height);
		if (distance > m_distance)
		{
			m_distance = distance;
		}
	}

	/// <summary>Hands the run's distance to the scoreboard (own best) and the game services' distance leaderboards.
	/// A run continued after a revive submits again, as the same run.</summary>
	public void Submit()
	{
		Game.Scoreboard.SubmitScore(m_distance, !m_submitted);
		m_submitted = true;
		GameServices.SubmitScoreCombined(m_distance, GameServicesDefines.Leaderboards.DISTANCE);
	}
}

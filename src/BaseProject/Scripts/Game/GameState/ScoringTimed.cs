/// <summary>
/// The daily challenge's score: the time the run has taken, in milliseconds (the unit the challenge leaderboards
/// and UILeaderboard.FormatTime use).
/// </summary>
public class ScoringTimed
{
	private float m_seconds;

	public int Time { get { return (int)(m_seconds * 1000f); } }

	public void InitSession()
	{
		m_seconds = 0;
	}

	public void AddTime(float seconds)
	{
		m_seconds += seconds;
	}
}

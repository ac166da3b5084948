using System;

/// <summary>
/// A secret sequence of map directions (set in the inspector) that a character's moves must follow in order.
/// A wrong direction starts the sequence again; it stays complete until Reset.
/// </summary>
[Serializable]
public class EasterEggCode
{
	public MapDirection.Id[] m_sequence = new MapDirection.Id[0];

	private int m_progress;

	/// <summary>Tests the next direction; true when it moves the code on.</summary>
	public bool Test(MapDirection.Id direction)
	{
		// Once complete, every direction returns false and nothing restarts until Reset. An empty
		// sequence always returns false.
		if (m_progress >= m_sequence.Length)
		{
			return false;
		}
		if (m_sequence[m_progress] != direction)
		{
			m_progress = 0;
			// A wrong direction that matches the first step counts as step one. With Up, Up, Down
			// and the input Up, Up, Up, the third Up leaves progress at 1.
			if (m_sequence[0] != direction)
			{
				return false;
			}
		}
		m_progress++;
		return true;
	}

	public bool IsComplete()
	{
		// An empty sequence is never complete.
		return m_sequence.Length > 0 && m_progress >= m_sequence.Length;
	}

	public void Reset()
	{
		m_progress = 0;
	}
}

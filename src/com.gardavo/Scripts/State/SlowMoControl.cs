using UnityEngine;

/// <summary>
/// Drives Time.timeScale: normal speed, stopped while the game is paused, and the slow motion moments of
/// SlowMoDefines, which drop to their time scale and come back to normal over their duration (real seconds).
/// Game calls UpdateTimeScale every frame.
/// </summary>
public class SlowMoControl : MonoBehaviour
{
	const float NORMAL_TIME_SCALE = 1.0f;

	SlowMoDefines.SlowMo m_current;
	float m_elapsed;

	public void Init()
	{
		m_current = null;
		Time.timeScale = NORMAL_TIME_SCALE;
	}

	public void DoSloMo(SlowMoDefines.SlowMo slowMo)
	{
		m_current = slowMo;
		m_elapsed = 0;
		Time.timeScale = slowMo.m_timeScale;
	}

	public void UpdateTimeScale(bool paused)
	{
		if (paused)
		{
			Time.timeScale = 0;
			return;
		}

		float scale = NORMAL_TIME_SCALE;
		if (m_current != null)
		{
			// Real seconds, so the moment lasts its duration however low the time scale drops.
			m_elapsed += Time.unscaledDeltaTime;
			if (m_elapsed >= m_current.m_duration)
			{
				m_current = null;
			}
			else
			{
				// stays slow at first, then speeds back up to normal
				float t = m_elapsed / m_current.m_duration;
				// Squared ratio: from 0.2, halfway gives t² = 0.25 and scale 0.2 + 0.8 × 0.25 =
				// 0.4.
				scale = Mathf.Lerp(m_current.m_timeScale, NORMAL_TIME_SCALE, t * t);
			}
		}
		Time.timeScale = scale;
	}
}

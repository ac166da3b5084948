using UnityEngine;

/// <summary>
/// A camera shake: an offset that jumps or moves between random points within the shake's amount, one point per
/// step, for the shake's duration. GameCamera adds Offset to the camera each frame.
/// </summary>
public class CameraShake
{
	public enum ShakeFade
	{
		LINEAR		// the amount falls to nothing over the duration
	}

	public enum ShakeMovement
	{
		STEPPED,	// jumps from point to point
		LINEAR,		// moves at an even speed from point to point
		COS			// eases in and out from point to point
	}

	float m_amount;
	float m_stepTime;
	float m_duration;
	float m_timer;
	float m_stepTimer;
	ShakeMovement m_movement;
	Vector2 m_from;
	Vector2 m_to;
	Vector2 m_offset;

	public Vector2 Offset
	{
		get { return m_offset; }
	}

	float CurrentAmount
	{
		get
		{
			if (m_timer <= 0)
			{
				return 0;
			}
			return m_amount * (m_timer / m_duration);
		}
	}

	/// <summary>A weaker shake doesn't cut a stronger one short.</summary>
	public void StartShake(float amount, float stepTime, float duration, ShakeFade fade, ShakeMovement movement)
	{
		if (duration <= 0 || amount < CurrentAmount)
		{
			return;
		}
		m_amount = amount;
		m_stepTime = Mathf.Max(stepTime, 0.001f);
		m_duration = duration;
		m_timer = duration;
		m_movement = movement;
		m_from = m_offset;
		m_to = RandomPoint(amount);
		m_stepTimer = 0;
	}

	public void UpdateShake()
	{
		if (m_timer <= 0)
		{
			m_offset = Vector2.zero;
			return;
		}

		m_timer -= Time.deltaTime;
		m_stepTimer += Time.deltaTime;
		if (m_timer <= 0)
		{
			Clear();
			return;
		}

		float amount = CurrentAmount;	// LINEAR, the only fade

		while (m_stepTimer >= m_stepTime)
		{
			m_stepTimer -= m_stepTime;
			m_from = m_to;
			m_to = RandomPoint(amount);
		}

		float t = m_stepTimer / m_stepTime;
		switch (m_movement)
		{
		case ShakeMovement.STEPPED:
			m_offset = m_from;
			break;
		case ShakeMovement.LINEAR:
			m_offset = Vector2.Lerp(m_from, m_to, t);
			break;
		case ShakeMovement.COS:
			m_offset = Vector2.Lerp(m_from, m_to, (1 - Mathf.Cos(t * Mathf.PI)) * 0.5f);
			break;
		}
	}

	public void Clear()
	{
		m_timer = 0;
		m_stepTimer = 0;
		m_from = m_to = m_offset = Vector2.zero;
	}

	static Vector2 RandomPoint(float amount)
	{
		float angle = Random.Range(0f, Mathf.PI * 2);
		return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * amount;
	}
}

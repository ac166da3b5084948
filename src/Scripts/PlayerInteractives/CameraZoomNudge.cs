using UnityEngine;

/// <summary>
/// A short zoom punch towards a point (a death, a collected star): the camera's size dips quickly and eases back.
/// GameCamera multiplies its orthographic size by CamSizeMult and shifts towards Target as far as it zooms in.
/// </summary>
public class CameraZoomNudge
{
	const float DURATION = 0.6f;
	const float ZOOM_IN_TIME = 0.1f;
	const float ZOOM_AMOUNT = 0.15f;

	float m_timer;
	float m_camSizeMult = 1.0f;
	Vector2 m_target;

	public float CamSizeMult
	{
		get { return m_camSizeMult; }
	}

	public Vector2 Target
	{
		get { return m_target; }
	}

	public void StartNudge(Vector2 target)
	{
		m_target = target;
		m_timer = DURATION;
	}

	public void UpdateNudge()
	{
		if (m_timer <= 0)
		{
			m_camSizeMult = 1.0f;
			return;
		}
		m_timer = Mathf.Max(0, m_timer - Time.deltaTime);

		float elapsed = DURATION - m_timer;
		float punch = elapsed < ZOOM_IN_TIME ? elapsed / ZOOM_IN_TIME : m_timer / (DURATION - ZOOM_IN_TIME);
		m_camSizeMult = 1.0f - ZOOM_AMOUNT * punch;
	}
}

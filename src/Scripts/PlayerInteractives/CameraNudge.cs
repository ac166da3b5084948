using UnityEngine;

/// <summary>
/// A camera nudge: an offset that GameCamera adds each frame and that eases back to rest.
/// </summary>
public class CameraNudge
{
	const float RETURN_LERP = 0.2f;

	Vector2 m_offset;

	public Vector2 Offset
	{
		get { return m_offset; }
	}

	public void UpdateNudge()
	{
		m_offset = Vector2.Lerp(m_offset, Vector2.zero, RETURN_LERP);
	}

	public void Clear()
	{
		m_offset = Vector2.zero;
	}
}

using System;
using UnityEngine;

/// <summary>
/// The results screen's photo of the run's end: its screenshot camera is framed on where the kong died
/// (between the kong and what killed it, when something did) and shoots when the results come in.
/// </summary>
public class ResultsRender : MonoBehaviour
{
	[SerializeField] private ScreenshotCamera m_screenieCam;

	private Vector2 m_focus;

	public void SetPlayer(CharacterBase player, GameObject killer = null)
	{
		m_focus = player.Position;
		if (killer != null)
		{
			m_focus = (m_focus + (Vector2)killer.transform.position) * 0.5f;
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		m_screenieCam.Release();
		gameObject.SetActive(false);
	}

	public void TakeScreenie(Action<RenderTexture> onComplete)
	{
		Transform camTransform = m_screenieCam.transform;
		camTransform.position = new Vector3(m_focus.x, m_focus.y, camTransform.position.z);
		m_screenieCam.TakeScreenie(onComplete);
	}
}

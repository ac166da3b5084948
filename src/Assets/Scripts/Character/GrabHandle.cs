/*
 * Forwards mouse drags on this object's collider to the linked character as world-space points,
 * and a mouse release as a grab release, unless the UI is blocking input.
 */
using UnityEngine;

public class GrabHandle : MonoBehaviour
{
	[SerializeField]
	private CharacterBase m_player;

	private CircleCollider2D m_collider;

	private void Awake()
	{
		this.m_collider = base.GetComponent<CircleCollider2D>();
	}

	public void SetActive(bool active)
	{
		base.gameObject.SetActive(active);
	}

	public void OnMouseDrag()
	{
		if (!Game.UI.IsBlockingPlayerInput)
		{
			this.m_player.OnGrabber(Camera.main.ScreenToWorldPoint(UnityEngine.Input.mousePosition));
		}
	}

	public void OnMouseUp()
	{
		if (!Game.UI.IsBlockingPlayerInput)
		{
			this.m_player.OnGrabberRelease();
		}
	}

	/// <summary>
	/// Relies on Awake having cached the collider.
	/// </summary>
	internal void SetRadius(float p)
	{
		this.m_collider.radius = p;
	}
}

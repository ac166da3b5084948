/*
 * A peg stays hidden and without collision until the player climbs more than two units above it,
 * then extends once with a flash. After that, each player collision flashes and plays a hit sound,
 * at most once per tenth of a second. A timer that resets on every accepted hit enforces that
 * limit.
 */
using UnityEngine;

public class ObstaclePachinkoPeg : LevelEntity
{
	[SerializeField] private GameObject m_front = null;

	private Collider2D m_collider;

	private float m_timer;
	/// <summary>
	/// Init sets this back to true, so a reinitialised peg starts retracted again.
	/// </summary>
	private bool m_retracted = true;

	[SerializeField] string m_soundHit = "uiPachinkoHit";

	private float m_minFlashInterval = 0.1f;

	void Awake()
	{
		m_collider = GetComponent<Collider2D>();
	}

	public override bool Init(GameObject template, Vector3 pos, Quaternion rot)
	{
		base.Init(template, pos, rot);
		m_front.SetActive(false);
		m_retracted = true;
		m_collider.enabled = false;
		return true;
	}

	public void Update()
	{
		// Associate with a "MoveOption".
		UpdateLevelEntity(LevelEntity.MoveOption.NORMAL, true);

		if(Game.Player.NotNull() && Transform.position.y + 2 < Game.Player.transform.position.y && m_retracted)
		{
			Extend();
		}
		m_timer += Time.deltaTime;
	}

	private void Extend()
	{
		m_retracted = false;
		m_front.SetActive(true);
		m_collider.enabled = true;
		Game.Entities.SpawnParticle("pachinkoFlash", transform.position);
	}

	public void OnCollisionEnter2D(Collision2D coll)
	{
		if(coll.gameObject.CompareTag("Player") && m_timer > m_minFlashInterval)
		{
			Game.Entities.SpawnParticle("pachinkoFlash", transform.position);
			m_timer = 0;
			Sound.Play(m_soundHit);
		}
	}
}

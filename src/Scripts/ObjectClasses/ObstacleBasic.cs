/*
 * Sets up a level obstacle that shows one randomly chosen variation, moves through the base entity
 * update each frame and plays a death sound when a collider tagged "Player" enters its trigger. On
 * revive it despawns.
 */
using UnityEngine;
using ExtensionMethods;

public class ObstacleBasic : LevelEntity
{
    [SerializeField]
	private GameObject[] m_variations = null;

    [SerializeField]
    private string m_soundDeath = "gameKillSaw";

	public override bool Init(GameObject template, Vector3 pos, Quaternion rot)
	{
		base.Init (template, pos, rot);
		if (m_variations.NotNull () && m_variations.Length > 0)
		{
			// The upper bound of the int version of Range is exclusive, so with 3 variations the
			// pick is 0, 1 or 2, and only that child stays active.
			int renderSelect = UnityEngine.Random.Range (0, m_variations.Length);
			for(int i = 0; i < m_variations.Length; ++i)
			{
				m_variations[i].SetActive(i==renderSelect);
			}
		}
		return true;
	}

	public void Update()
	{
        UpdateLevelEntity(MoveOption.NORMAL, false);
    }

    public void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "Player")
        {
            Sound.Play(m_soundDeath, 1f);
        }
    }

	public override void OnRevive ()
	{
		Despawn();
	}
}

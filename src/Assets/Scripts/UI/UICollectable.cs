/*
 * Shows one clickable seasonal collectible. Init sets its sprite from a template and wires the
 * click; ClickMe records the collectible, plays its effects, updates the title's count and
 * destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICollectable : MonoBehaviour
{
	CollectibleTemplate m_template;
	string m_id;

	internal void Init(CollectibleTemplate template, string id)
	{
		m_template = template;

		m_id = id;
		Image img = GetComponent<Image>();
		// With no Image there is nothing to show, so the object is hidden; the click listener is
		// still added if a Button exists.
		if (img != null)
		{
			img.sprite = m_template.GetSprite();
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}

		Button btn = GetComponent<Button>();
		if (btn != null)
		{
			btn.onClick.AddListener(ClickMe);
		}
	}



	void Start () {
		
	}
	
	void Update () {
		
	}

	public void ClickMe()
	{
		// Uses m_id and m_template, so Init must have run before the first click.
		Game.LiveEvents.AddSeasonalCollectibleUnique(m_id, m_template);
		Game.Entities.SpawnParticle(m_template.m_collectParticle, this.transform.position, null, "LiveEvents/Collectible/");

		Sound.Play(m_template.m_soundCollect);
		Game.UI.Title.UpdateCollectableCount();
		gameObject.SetActive(false);
		GameObject.Destroy(gameObject);
	}
}

/*
 * Marks a spot in the UI where a live-event collectible may appear, keyed by the GameObject's
 * name. Init spawns a UICollectable child and shows the spot when live events require one there
 * and a quest template exists. Clear destroys the children and hides the spot.
 */
using UnityEngine;

public class UICollectablePlacement : MonoBehaviour
{
	public string Id
	{
		get { return this.name; }
	}

	internal void Init()
	{
		CollectibleTemplate template = null;
		if (Game.LiveEvents.RequiresUICollectible(this.name))
		{
			template = Game.LiveEvents.GetQuestCollectibleTemplate();
			if (template != null)
			{
				UICollectable collectable = UICollectable.Instantiate(Game.UI.UiCollectablePrefab, this.transform);
				if (collectable)
				{
					collectable.Init(template, this.name);
					this.gameObject.SetActive(true);
					return;
				}
			}
		}
		// Reached when no collectible is required, no template exists, or instantiation fails.
		this.gameObject.SetActive(false);
	}

	internal void Clear()
	{
		for (int i = 0; i < this.transform.childCount; ++i)
		{
			// Destroy is deferred to the end of the frame, so childCount stays constant during
			// this loop and every child is visited.
			GameObject.Destroy(this.transform.GetChild(i).gameObject);
		}
		this.gameObject.SetActive(false);
	}
}

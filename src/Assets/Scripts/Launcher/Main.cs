using UnityEngine;

public class Main : MonoBehaviour {

	// Not really a splash screen, since Game is our splash screen.
	public Game m_game;

	/// <summary>
	/// The Game prefab is spawned only if none exists, so reloading this scene never creates a
	/// second one. This launcher object always removes itself.
	/// </summary>
	void Awake () {
		if (Game.Instance == null) {
			Instantiate (m_game);
		}
		Destroy (gameObject);
	}

}
